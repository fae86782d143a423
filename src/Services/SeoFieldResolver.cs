/*
 * Maps a content type, by reflection, to the properties holding its SEO title, description and
 * keywords, plus fallback text properties for title and description, and caches one
 * SeoFieldMapping per type. SeoFieldRules then judges a single value against fixed per-field
 * length limits.
 */
using System.Collections.Concurrent;
using System.Reflection;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Finds, by name, the string properties of a content type that hold its SEO title, description
/// and keywords, and the visible text properties to fall back on when those are empty.
/// </summary>
public sealed class SeoFieldResolver : ISeoFieldResolver
{
    /// <summary>
    /// Names are tried in order and the first existing public instance property wins, so a type
    /// with both SeoTitle and Title uses SeoTitle.
    /// </summary>
    private static readonly Dictionary<SeoFieldType, string[]> Names = new()
    {
        [SeoFieldType.Title] = ["MetaTitle", "SeoTitle", "Title"],
        [SeoFieldType.Description] = ["MetaDescription", "SeoDescription", "Description"],
        [SeoFieldType.Keywords] = ["MetaKeywords", "SeoKeywords", "Keywords"]
    };

    private static readonly Dictionary<SeoFieldType, string[]> FallbackNames = new()
    {
        [SeoFieldType.Title] = ["Heading", "Name"],
        [SeoFieldType.Description] = ["Teaser", "MainIntro", "MainBody"]
    };

    private readonly ConcurrentDictionary<Type, SeoFieldMapping> _cache = new();

    public SeoFieldMapping Resolve(Type contentType) => _cache.GetOrAdd(contentType, type =>
    {
        var fields = new Dictionary<SeoFieldType, PropertyInfo>();
        var errors = new List<string>();
        foreach (var (field, names) in Names)
        {
            var property = names.Select(name => type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance)).FirstOrDefault(p => p != null);
            if (property == null)
            {
                continue;
            }
            // A found property of the wrong kind ends the search for that field: an int MetaTitle
            // leaves the title unmapped with an error, even when SeoTitle is a writable string.
            if (property.PropertyType != typeof(string) || !property.CanWrite)
            {
                errors.Add($"{type.Name}.{property.Name} cannot hold the SEO {field.ToString().ToLowerInvariant()}: it must be a writable string.");
                continue;
            }
            fields[field] = property;
        }
        // Keywords get no fallback entry at all; title and description keep the fallback
        // properties that exist, in list order, minus the field's own mapped property, so a list
        // can be empty.
        var fallbacks = FallbackNames.ToDictionary(
            pair => pair.Key,
            pair => pair.Value.Select(name => type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance))
                .Where(p => p != null && p != (fields.TryGetValue(pair.Key, out var own) ? own : null)).ToList());
        return new SeoFieldMapping(type, fields, errors) { Fallbacks = fallbacks! };
    });
}

/// <summary>
/// The length rules of each SEO field.
/// </summary>
internal sealed record SeoFieldRules(bool Required, int MaxLength, int? ReviewBelowLength)
{
    public static SeoFieldRules For(SeoFieldType field) => field switch
    {
        SeoFieldType.Title => new(true, 60, 30),
        SeoFieldType.Description => new(true, 160, 70),
        _ => new(false, 255, null)
    };

    /// <summary>Returns the finding for the value, or null when the field passes.</summary>
    public SeoScanFinding? Check(SeoFieldType field, string value)
    {
        var name = field.ToString().ToLowerInvariant();
        // Checks run missing, then too long, then too short, so at most one finding comes back;
        // empty keywords pass because they are not required.
        if (string.IsNullOrWhiteSpace(value))
        {
            return Required ? new SeoScanFinding { Field = name, Code = "missing", Message = $"{field} is missing" } : null;
        }
        if (value.Length > MaxLength)
        {
            return new SeoScanFinding { Field = name, Code = "too_long", Message = $"{field} is longer than {MaxLength} characters" };
        }
        // ReviewBelowLength is null for keywords and a comparison with null is false, so they
        // never get too_short, while a 25-character title does.
        if (value.Length < ReviewBelowLength)
        {
            return new SeoScanFinding { Field = name, Code = "too_short", Message = $"{field} is shorter than {ReviewBelowLength} characters" };
        }
        return null;
    }
}

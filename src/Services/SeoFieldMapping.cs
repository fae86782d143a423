/*
 * Holds, for one content type, the property that backs each SEO field, ordered fallback properties
 * and configuration errors. GetEffectiveValue returns the override when it has non-whitespace
 * text, otherwise the first fallback whose plain-text value is non-blank. Rich text, and strings
 * containing markup characters, are converted to plain text with the CMS HTML parser before that
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using EPiServer.Core;
using EPiServer.HtmlParsing;

namespace Talrinix.Optimizely.AIAssistant.Services;

public sealed class SeoFieldMapping
{
    public SeoFieldMapping(
        Type contentType,
        IReadOnlyDictionary<SeoFieldType, PropertyInfo> fields,
        IReadOnlyList<string> validationErrors)
    {
        ContentType = contentType;
        Fields = fields;
        ValidationErrors = validationErrors;
    }

    public Type ContentType { get; }
    public IReadOnlyDictionary<SeoFieldType, PropertyInfo> Fields { get; }
    /// <summary>
    /// Defaults to empty, so fields without fallbacks find no candidates. Each list is tried in
    /// order.
    /// </summary>
    internal IReadOnlyDictionary<SeoFieldType, List<PropertyInfo>> Fallbacks { get; init; } = new Dictionary<SeoFieldType, List<PropertyInfo>>();
    public IReadOnlyList<string> ValidationErrors { get; }

    /// <summary>
    /// Returns null when the field is not mapped.
    /// </summary>
    public string GetPropertyName(SeoFieldType fieldType)
    {
        return Fields.TryGetValue(fieldType, out var property) ? property.Name : null;
    }

    /// <summary>
    /// Reads the first value among the configured fallback properties, used when the SEO
    /// property itself (e.g. meta description) is left empty. Returns null if no fallback has a value.
    /// </summary>
    internal (string Property, string Value) ReadFallback(object page, SeoFieldType field)
    {
        if (Fallbacks.TryGetValue(field, out var candidates))
        {
            foreach (var candidate in candidates)
            {
                var value = TextOf(candidate.GetValue(page));
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return (candidate.Name, value);
                }
            }
        }

        return (null, null);
    }

    // XhtmlString values, and strings containing '<' or '&', are reduced to text, and any other
    // type is ignored. For example, '<p>Hi</p>' yields 'Hi'.
    private static string TextOf(object value) => value switch
    {
        XhtmlString xhtml => PlainText(xhtml.ToHtmlString()),
        string text when text.Contains('<') || text.Contains('&') => PlainText(text),
        string text => text,
        _ => null
    };

    // HTML-to-text using the CMS HTML parser: drops script/style subtrees and turns
    // block boundaries into spaces.
    private static string PlainText(string html)
    {
        var text = new StringBuilder();
        string skippedElement = null;
        foreach (var fragment in new HtmlStreamReader(html))
        {
            // Inside a script or style element, every fragment up to its matching end tag is
            // discarded.
            if (skippedElement != null)
            {
                if (fragment.FragmentType == HtmlFragmentType.EndElement &&
                    string.Equals(fragment.Name, skippedElement, StringComparison.OrdinalIgnoreCase))
                {
                    skippedElement = null;
                }

                continue;
            }

            if (fragment.FragmentType == HtmlFragmentType.Text)
            {
                text.Append(fragment.Value);
                continue;
            }

            if (fragment.FragmentType is not (HtmlFragmentType.Element or HtmlFragmentType.EndElement))
            {
                continue;
            }

            var name = fragment.Name.ToLowerInvariant();
            // A self-closing script or style tag has no content to skip, so skipping starts only
            // at an open tag.
            if (name is "script" or "style" && fragment.FragmentType == HtmlFragmentType.Element && !fragment.IsEmpty)
            {
                skippedElement = name;
                continue;
            }

            switch (name)
            {
                // Both open and close block tags add a space, so 'a</p><p>b' reads 'a b' rather
                // than 'ab'.
                case "p" or "br" or "div" or "li" or "blockquote" or "section" or "article"
                    or "h1" or "h2" or "h3" or "h4" or "h5" or "h6" or "td" or "th" or "tr" or "hr":
                    text.Append(' ');
                    continue;
            }
        }

        // Entities are decoded only after tags are removed, so '&lt;' ends up as a literal '<'.
        // Whitespace runs then collapse to a single space.
        return Regex.Replace(WebUtility.HtmlDecode(text.ToString()), "\\s+", " ").Trim();
    }

    public string GetEffectiveValue(object page, SeoFieldType field)
    {
        if (!Fields.TryGetValue(field, out var property))
        {
            return null;
        }

        var value = TextOf(property.GetValue(page));
        return string.IsNullOrWhiteSpace(value) ? ReadFallback(page, field).Value : value;
    }
}

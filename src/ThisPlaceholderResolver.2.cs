using System.Globalization;
using EPiServer.Core;
using EPiServer.Logging;
using Talrinix.Optimizely.AIAssistant;
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Resolves the "this" placeholder to the current content.
/// </summary>
public class ThisPlaceholderResolver : IPlaceholderResolver
{
    private readonly ILogger logger = LogManager.GetLogger();
    public int SortOrder => -120;

    public string? ReplacePlaceholder(string placeholder, string? value, IContent? currentContent, 
        CultureInfo currentCulture, string? property, string? text, bool isHtml = false)
    {
        // Null values are handed back unchanged.
        if (value == null) return value;
        // Matches only a bare "this" with any case or surrounding spaces; values containing ':'
        // never match.
        if (value.Split(':').Length == 1 && value.Trim().ToLower() == "this")
        {
            // Only this match returns the current content's text.
            return HelperService.GetContentFromObject(currentContent);
        }

        // Null lets other resolvers try the placeholder.
        return null;
    }
}

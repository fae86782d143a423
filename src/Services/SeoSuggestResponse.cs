using System.Collections.Generic;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Structured response from the SEO suggestion engine.
/// </summary>
/// <param name="Suggestions">
/// Dictionary of property name → suggestion.
/// </param>
public sealed record SeoSuggestResponse(IReadOnlyDictionary<string, SeoFieldSuggestion> Suggestions)
{
    /// <summary>License HTML for the response.</summary>
    public string LicenseHtml { get; init; } = string.Empty;

    /// <summary>Human-readable explanation of analysis limitations.</summary>
    public string Limitations { get; init; } = string.Empty;
}

/*
 * Immutable pair of a proposed value and its explanatory analysis.
 */
namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Record equality compares both strings by value.
/// </summary>
public sealed record SeoFieldSuggestion(string SuggestedValue, string Analysis);

/*
 * Holds the accessibility-scan findings to ignore and checks each entry's shape.
 * SeoWcagIgnoredRules pairs the list with a revision string. IsValid decides which optional fields
 * each scope allows, and uses IsSelector to check a finding's JSON target.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Talrinix.Optimizely.AIAssistant.Stores;

/// <summary>
/// WCAG scanning ignore settings.
/// </summary>
public sealed record SeoWcagIgnoredRules(IReadOnlyList<SeoWcagIgnoredRule> Rules, string Revision);

public sealed record SeoWcagIgnoredRule(
    string Scope,
    string RuleId,
    string Label,
    int? ContentTypeId = null,
    string PageType = null,
    string ResultId = null,
    string PageName = null,
    string Language = null,
    string Outcome = null,
    JsonElement? Target = null)
{
    internal bool IsValid()
    {
        // A whitespace-only RuleId or Label fails, and so does any unknown Scope. A finding with
        // Outcome "violation" and Target [] is rejected, while Outcome "heading" with Target []
        // passes.
        var valid = !string.IsNullOrWhiteSpace(RuleId) && !string.IsNullOrWhiteSpace(Label)
            && Scope switch
            {
                "manual" => ContentTypeId == null && ResultId == null && Outcome == null && Target == null,
                "pageType" => ContentTypeId is > 0 && ResultId == null && Outcome == null && Target == null,
                "finding" => ContentTypeId == null && !string.IsNullOrWhiteSpace(ResultId) && Outcome is "violation" or "manual" or "heading"
                    && Target is { ValueKind: JsonValueKind.Array } selector && (selector.GetArrayLength() > 0 || Outcome == "heading")
                    && IsSelector(selector),
                _ => false,
            };
        return valid;
    }

    /// <summary>
    /// Walks nested arrays recursively: [["a","b"]] passes and [1] fails. An empty inner array
    /// passes because All over no elements is true.
    /// </summary>
    private static bool IsSelector(JsonElement selector) =>
        selector.ValueKind == JsonValueKind.String
        || (selector.ValueKind == JsonValueKind.Array && selector.EnumerateArray().All(IsSelector));
}

/*
 * Builds one prompt per requested SEO field from the page's text and the field's current value,
 * calls the AI service once per field in sequence, and cuts each reply to the field's maximum
 * length.
 */
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Asks the AI service for a new value of a page's SEO fields, from the page's own text and the
/// values the editor currently has.
/// </summary>
public sealed class SeoSuggestionService(AIAssistantService aiService, SeoContentService seoContentService)
{
    public async Task<SeoSuggestResponse> SuggestAsync(PageData page, SeoSuggestRequest request, ClaimsPrincipal user, CancellationToken cancellationToken)
    {
        // No field name means every SeoFieldType; an unknown name throws ValidationException
        // before any AI call.
        var fields = string.IsNullOrWhiteSpace(request.Field)
            ? Enum.GetValues<SeoFieldType>()
            : [SeoContentService.ParseSeoFieldType(request.Field) ?? throw new ValidationException($"Unsupported field '{request.Field}'.")];

        var details = seoContentService.BuildPageDetails(page);
        var pageText = string.Join("\n", details.ContentProperties
            .Where(p => !string.IsNullOrWhiteSpace(p.Value))
            .Select(p => $"{p.DisplayName}: {p.Value}"));

        var suggestions = new Dictionary<string, SeoFieldSuggestion>(StringComparer.OrdinalIgnoreCase);
        var response = default(Models.AiSuggestionResponse);
        foreach (var field in fields)
        {
            var name = field.ToString().ToLowerInvariant();
            // Fields the page details don't list, or don't mark as configured, are skipped and get
            // no suggestion.
            if (!details.Fields.TryGetValue(name, out var fieldDetails) || !fieldDetails.Configured)
            {
                continue;
            }
            string current = null;
            // A value sent by the editor wins; when it is absent or null the page's stored value
            // is used, while an empty string stays empty and leaves the Current part out of the
            // prompt.
            request.Values?.TryGetValue(name, out current);
            current ??= fieldDetails.Value;
            var prompt = $"#[SEO_{field.ToString().ToUpperInvariant()}]: Write the SEO {name} of at most {fieldDetails.MaxLength} characters for this page."
                + (string.IsNullOrWhiteSpace(current) ? "" : $" Current {name}: \"{current}\".")
                + (string.IsNullOrWhiteSpace(request.PreviousSuggestion) ? "" : $" Give another one than \"{request.PreviousSuggestion}\".");
            response = await aiService.SuggestAsync(pageText, prompt, page.Language.Name, cancellationToken);
            var value = response?.Text?.Trim() ?? string.Empty;
            if (fieldDetails.MaxLength is int max && value.Length > max)
            {
                // With a maximum of 60, a 65-character reply keeps its first 60 characters, minus
                // any trailing whitespace.
                value = value[..max].TrimEnd();
            }
            suggestions[name] = new SeoFieldSuggestion(value, response?.Prompt ?? string.Empty);
        }

        // License and limitation text come from the last AI reply only, and are empty when no
        // field was asked.
        return new SeoSuggestResponse(suggestions)
        {
            LicenseHtml = response?.LicenseHtml ?? string.Empty,
            Limitations = response?.Limitations ?? string.Empty
        };
    }
}

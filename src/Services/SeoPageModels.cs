/*
 * Holds the data shapes for SEO review of CMS content: page details with per-field values,
 * findings and editable properties, and requests to save drafts, publish, ignore a field or ask
 * for a suggestion. A small helper builds the edit-mode link for one content item in one language.
 * Draft and publish requests carry an optional expected revision token and operation id.
 */
namespace Talrinix.Optimizely.AIAssistant.Services;

internal static class SeoCmsUrlBuilder
{
    public static string BuildContentContextUrl(string editBaseUrl, int contentId, string language)
    {
        var normalizedLanguage = string.IsNullOrWhiteSpace(language) ? "en" : language.Trim();
        var encodedLanguage = Uri.EscapeDataString(normalizedLanguage);
        return $"{editBaseUrl.TrimEnd('/')}/?language={encodedLanguage}#context=epi.cms.contentdata:///{contentId}&viewsetting=viewlanguage:///{encodedLanguage}";
    }
}

public sealed class SeoContentPropertyItem
{
    public string Name { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;
}

public sealed class SeoFieldDetails
{
    public string Field { get; set; } = string.Empty;

    public bool Configured { get; set; }

    public bool Required { get; set; }

    public string? PropertyName { get; set; }

    public int? MaxLength { get; set; }

    public string? Value { get; set; }

    public string? FallbackValue { get; set; }

    public string? FallbackProperty { get; set; }

    public int? ReviewBelowLength { get; set; }

    public bool Ignored { get; set; }
}

public sealed class SeoPageDetails
{
    /// <summary>
    /// Recomputed on every read from ContentGuid and Language, so it follows changes to either.
    /// </summary>
    public string ResultId => SeoScanResultItem.GetResultId(ContentGuid, Language);

    public Guid ContentGuid { get; set; }

    public int ContentId { get; set; }

    public int ContentTypeId { get; set; }

    public string Language { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public List<string> Breadcrumb { get; set; } = [];

    /// <summary>
    /// Defaults to never_published until set, as ReviewState defaults to not_reviewed.
    /// </summary>
    public string PublicationStatus { get; set; } = "never_published";

    public string PreviewUrl { get; set; } = string.Empty;

    public string EditUrl { get; set; } = string.Empty;

    public string RevisionToken { get; set; } = string.Empty;

    public bool CanPublish { get; set; }

    public string ReviewState { get; set; } = "not_reviewed";

    /// <summary>
    /// Field keys ignore case, so "Title" and "title" name the same entry.
    /// </summary>
    public Dictionary<string, SeoFieldDetails> Fields { get; set; } = new(StringComparer.OrdinalIgnoreCase);

    public List<SeoScanFinding> Findings { get; set; } = [];

    public List<string> MappingErrors { get; set; } = [];

    public List<SeoContentPropertyItem> ContentProperties { get; set; } = [];
}

public sealed class SeoSaveDraftRequest
{
    public string Language { get; set; } = string.Empty;

    public string? ExpectedRevisionToken { get; set; }

    public string? OperationId { get; set; }

    /// <summary>
    /// Change keys ignore case, so one field cannot be listed twice with different casing.
    /// </summary>
    public Dictionary<string, string> Changes { get; set; } = new(StringComparer.OrdinalIgnoreCase);
}

public sealed class SeoPublishRequest
{
    public string Language { get; set; } = string.Empty;

    public string? ExpectedRevisionToken { get; set; }

    public string? OperationId { get; set; }
}

public sealed class SeoIgnoreFieldRequest
{
    public string Language { get; set; } = string.Empty;

    public string? Reason { get; set; }
}

public sealed class SeoSuggestRequest
{
    /// <summary>
    /// DataAnnotations limits; Required also rejects an empty string, so leaving Language or the
    /// token at its empty default fails validation.
    /// </summary>
    [System.ComponentModel.DataAnnotations.StringLength(16)]
    public string? Field { get; set; }

    public Dictionary<string, string>? Values { get; set; }

    [System.ComponentModel.DataAnnotations.StringLength(1000)]
    public string? PreviousSuggestion { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(32)]
    public string Language { get; set; } = string.Empty;

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.StringLength(128)]
    public string ExpectedRevisionToken { get; set; } = string.Empty;
}

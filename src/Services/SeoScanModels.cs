/*
 * Shapes of an SEO scan: the request that starts it, the job that the store keeps, the findings
 * per page, and the snapshots and result pages that the API returns.
 */
using System.Security.Claims;

namespace Talrinix.Optimizely.AIAssistant.Services;

public sealed class SeoScanFinding
{
    public string Field { get; set; } = string.Empty;
    public string Code { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
    public bool Ignored { get; set; }
}

public sealed class SeoScanScope
{
    public string? SiteId { get; set; }
    public string Language { get; set; } = string.Empty;
    public int RootContentId { get; set; }
    /// <summary>When set, only pages of this page type are listed.</summary>
    public int? PageTypeId { get; set; }
}

public sealed class SeoScanStartRequest
{
    /// <summary>Client-chosen id; starting again with the same id returns the same job.</summary>
    public string? RequestId { get; set; }
    public SeoScanScope? Scope { get; set; }
}

public sealed class SeoScanResultItem
{
    /// <summary>Identifies one page language in the results, the same way for scans and page details.</summary>
    public static string GetResultId(Guid contentGuid, string language) => $"{contentGuid:N}:{language?.ToLowerInvariant()}";

    public string ResultId => GetResultId(ContentGuid, Language);
    public Guid ContentGuid { get; set; }
    public int ContentId { get; set; }
    public string Language { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public string PublicationStatus { get; set; } = string.Empty;
    public string ReviewState { get; set; } = string.Empty;
    public List<SeoScanFinding> Findings { get; set; } = [];
}

public sealed class SeoScanJob
{
    public string JobId { get; init; } = Guid.NewGuid().ToString("N");
    public string Owner { get; init; } = string.Empty;
    public string? RequestId { get; init; }
    public SeoScanScope Scope { get; init; } = new();
    public object SyncRoot { get; } = new();
    public SeoScanJobStatus Status { get; set; } = SeoScanJobStatus.Queued;
    public ClaimsPrincipal? RequestingUser { get; set; }
    public int Processed { get; set; }
    public int Total { get; set; }
    public string? Error { get; set; }
    public DateTime CreatedUtc { get; init; } = DateTime.UtcNow;
    public List<SeoScanResultItem> Results { get; } = [];
    public CancellationTokenSource Cancellation { get; } = new();
}

public sealed record SeoScanJobSnapshot(string JobId, string Status, int Processed, int Total, int ResultCount, string? Error);

public sealed record SeoScanResultPage(IReadOnlyList<SeoScanResultItem> Results, int? NextCursor, int SnapshotSequence);

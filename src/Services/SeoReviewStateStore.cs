/*
 * Keeps review approvals and ignored SEO fields in memory, keyed by content GUID and language and,
 * for ignores, the field name. Keys compare case-insensitively, so "en" and "EN" share an entry.
 */
using System.Collections.Concurrent;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Remembers, per page and language, which revision a reviewer approved and which SEO fields are
/// ignored. An approval holds only for the revision it was given for.
/// </summary>
public sealed class SeoReviewStateStore
{
    private sealed record Ignore(string User, string? Reason, DateTime Utc);

    private readonly ConcurrentDictionary<string, string> _approved = new(StringComparer.OrdinalIgnoreCase);
    private readonly ConcurrentDictionary<string, Ignore> _ignored = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The GUID is written as 32 hex digits without hyphens; field keys add the trimmed field name,
    /// and a null field gives a key ending in "|".
    /// </summary>
    private static string Key(Guid contentGuid, string language) => $"{contentGuid:N}|{language}";
    private static string Key(Guid contentGuid, string language, string field) => $"{Key(contentGuid, language)}|{field?.Trim()}";

    /// <summary>
    /// Only one approved token is kept per page language; a later approval replaces the earlier
    /// one.
    /// </summary>
    public void MarkApproved(Guid contentGuid, string language, string revisionToken, string user) =>
        _approved[Key(contentGuid, language)] = revisionToken;

    /// <summary>
    /// Tokens compare exactly, so any other revision token turns an existing approval into
    /// changed_since_review.
    /// </summary>
    public string GetReviewState(Guid contentGuid, string language, string revisionToken) =>
        _approved.TryGetValue(Key(contentGuid, language), out var approved)
            ? approved == revisionToken ? "approved" : "changed_since_review"
            : "not_reviewed";

    public void SetIgnored(Guid contentGuid, string language, string field, string user, string? reason) =>
        _ignored[Key(contentGuid, language, field)] = new Ignore(user, reason, DateTime.UtcNow);

    public void RestoreIgnored(Guid contentGuid, string language, string field) =>
        _ignored.TryRemove(Key(contentGuid, language, field), out _);

    public bool IsIgnored(Guid contentGuid, string language, string field) =>
        _ignored.ContainsKey(Key(contentGuid, language, field));
}

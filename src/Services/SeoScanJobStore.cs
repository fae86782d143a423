/*
 * Keeps scan jobs in memory, serves their status and result pages, and queues job ids for the
 * background scanner in enqueue order; every access to a job's changing fields takes job.SyncRoot,
 * the lock the scanner also uses.
 */
using System.Collections.Concurrent;

namespace Talrinix.Optimizely.AIAssistant.Services;

public interface ISeoScanJobStore
{
    SeoScanJob CreateOrReuse(string owner, string? requestId, SeoScanScope scope);
    bool TryGet(string jobId, out SeoScanJob job);
    SeoScanJobSnapshot GetSnapshot(SeoScanJob job);
    SeoScanResultPage GetResults(SeoScanJob job, int cursor, int limit);
    bool TryCancel(SeoScanJob job);
}

/// <summary>
/// Keeps scan jobs in memory for a day. A job is reused when the same owner starts again with the
/// same request id.
/// </summary>
public sealed class SeoScanJobStore : ISeoScanJobStore
{
    private static readonly TimeSpan Lifetime = TimeSpan.FromDays(1);
    private readonly ConcurrentDictionary<string, SeoScanJob> _jobs = new();

    public SeoScanJob CreateOrReuse(string owner, string? requestId, SeoScanScope scope)
    {
        // Expired jobs are dropped only here, when a job is requested.
        foreach (var expired in _jobs.Values.Where(j => DateTime.UtcNow - j.CreatedUtc > Lifetime))
        {
            _jobs.TryRemove(expired.JobId, out _);
        }
        if (!string.IsNullOrEmpty(requestId))
        {
            // A match is returned whatever its status or scope, so a repeat with a new scope gets
            // the old job; request ids compare case-sensitively, owners do not.
            var existing = _jobs.Values.FirstOrDefault(j => j.RequestId == requestId && string.Equals(j.Owner, owner, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                return existing;
            }
        }
        var job = new SeoScanJob { Owner = owner, RequestId = requestId, Scope = scope };
        _jobs[job.JobId] = job;
        return job;
    }

    /// <summary>
    /// A null id is looked up as an empty string, since ConcurrentDictionary throws on a null key.
    /// </summary>
    public bool TryGet(string jobId, out SeoScanJob job) => _jobs.TryGetValue(jobId ?? string.Empty, out job!);

    public SeoScanJobSnapshot GetSnapshot(SeoScanJob job)
    {
        lock (job.SyncRoot)
        {
            return new SeoScanJobSnapshot(job.JobId, job.Status.ToString().ToLowerInvariant(), job.Processed, job.Total, job.Results.Count, job.Error);
        }
    }

    public SeoScanResultPage GetResults(SeoScanJob job, int cursor, int limit)
    {
        lock (job.SyncRoot)
        {
            var start = Math.Max(cursor, 0);
            var results = job.Results.Skip(start).Take(Math.Max(limit, 0)).ToList();
            var next = start + results.Count;
            // With 25 results, cursor 10 and limit 10 give items 10 to 19 and next cursor 20;
            // cursor 20 gives five items and no next cursor. A negative cursor or limit counts as
            // 0.
            return new SeoScanResultPage(results, next < job.Results.Count ? next : null, job.Results.Count);
        }
    }

    /// <summary>Only a queued or running job can be cancelled.</summary>
    public bool TryCancel(SeoScanJob job)
    {
        lock (job.SyncRoot)
        {
            if (job.Status is not (SeoScanJobStatus.Queued or SeoScanJobStatus.Running))
            {
                return false;
            }
            // The status is set first so RunAsync skips a still-queued job; the token stops a
            // running one before its next page.
            job.Status = SeoScanJobStatus.Cancelled;
            job.Cancellation.Cancel();
            return true;
        }
    }
}

public sealed class SeoScanQueue : ISeoScanQueue
{
    private readonly System.Threading.Channels.Channel<string> _channel = System.Threading.Channels.Channel.CreateUnbounded<string>();

    public void Enqueue(string jobId) => _channel.Writer.TryWrite(jobId);

    public IAsyncEnumerable<string> DequeueAllAsync(CancellationToken cancellationToken) => _channel.Reader.ReadAllAsync(cancellationToken);
}

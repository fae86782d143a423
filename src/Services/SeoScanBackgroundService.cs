/*
 * Runs SEO scans in the background: SeoScanBackgroundService takes job ids from the queue and
 * passes each stored job to SeoScanService, which checks the root page and its descendants and
 * pushes a status snapshot to the job's owner after each page and at the end. Job fields are
 * shared with SeoScanJobStore, so every change happens under job.SyncRoot.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Security;
using Talrinix.Optimizely.AIAssistant.Hub;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Hosting;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Runs one scan: lists the root page and its descendants, checks each page's SEO fields and
/// reports progress to the job owner on the progress hub.
/// </summary>
public sealed class SeoScanService(IContentLoader contentLoader, SeoContentService seoContentService, ISeoScanJobStore jobStore, IHubContext<ProgressHub> hub)
{
    public async Task RunAsync(SeoScanJob job, CancellationToken stoppingToken)
    {
        lock (job.SyncRoot)
        {
            // Only a Queued job is started; one cancelled through TryCancel before it began, or
            // one already running, returns here without sending any report.
            if (job.Status != SeoScanJobStatus.Queued)
            {
                return;
            }
            job.Status = SeoScanJobStatus.Running;
        }
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(stoppingToken, job.Cancellation.Token);
        try
        {
            var root = new ContentReference(job.Scope.RootContentId);
            // The whole list is read before scanning so Total is known from the start; the root
            // page comes first.
            var links = contentLoader.GetDescendents(root).Prepend(root).ToList();
            lock (job.SyncRoot)
            {
                job.Total = links.Count;
            }
            foreach (var link in links)
            {
                linked.Token.ThrowIfCancellationRequested();
                var result = ScanPage(job, link);
                lock (job.SyncRoot)
                {
                    if (result != null)
                    {
                        job.Results.Add(result);
                    }
                    // Processed counts skipped pages too, so it reaches Total while Results can
                    // hold fewer items.
                    job.Processed++;
                }
                await ReportAsync(job);
            }
            lock (job.SyncRoot)
            {
                // A job cancelled after its last page keeps its Cancelled status instead of
                // becoming Completed.
                if (job.Status == SeoScanJobStatus.Running)
                {
                    job.Status = SeoScanJobStatus.Completed;
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Host shutdown lands here as well as TryCancel, since both tokens are linked.
            lock (job.SyncRoot)
            {
                job.Status = SeoScanJobStatus.Cancelled;
            }
        }
        catch (Exception error)
        {
            // Any other exception, including one from loading content or sending a progress
            // report, marks the job Failed with its message.
            lock (job.SyncRoot)
            {
                job.Status = SeoScanJobStatus.Failed;
                job.Error = error.Message;
            }
        }
        await ReportAsync(job);
    }

    private SeoScanResultItem? ScanPage(SeoScanJob job, ContentReference link)
    {
        // A page is left out when it can't be loaded in the scope's language, has another page
        // type than requested, or the requesting user can't read it; a null RequestingUser skips
        // the access check.
        if (!seoContentService.TryGetPage(link, job.Scope.Language, out var page) ||
            (job.Scope.PageTypeId is int pageType && page.ContentTypeID != pageType) ||
            (job.RequestingUser != null && !SeoContentService.HasAccess(page, job.RequestingUser, AccessLevel.Read)))
        {
            return null;
        }
        var details = seoContentService.BuildPageDetails(page);
        return new SeoScanResultItem
        {
            ContentGuid = page.ContentGuid,
            ContentId = page.ContentLink.ID,
            Language = page.Language.Name,
            Name = page.Name,
            Path = details.Path,
            PublicationStatus = details.PublicationStatus,
            ReviewState = details.ReviewState,
            Findings = details.Findings
        };
    }

    private Task ReportAsync(SeoScanJob job) =>
        hub.Clients.User(job.Owner).SendAsync("seoScanProgress", jobStore.GetSnapshot(job));
}

/// <summary>
/// Takes queued scan jobs one at a time and runs them.
/// </summary>
public sealed class SeoScanBackgroundService(ISeoScanQueue queue, ISeoScanJobStore jobStore, SeoScanService scanService) : BackgroundService
{
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        await foreach (var jobId in queue.DequeueAllAsync(stoppingToken))
        {
            // Jobs run one after another; an id whose job is no longer in the store is skipped.
            if (jobStore.TryGet(jobId, out var job))
            {
                await scanService.RunAsync(job, stoppingToken);
            }
        }
    }
}

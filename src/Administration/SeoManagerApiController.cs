/*
 * Serves the SEO manager's JSON endpoints: filter options, per-site language and page-tree data,
 * background scan jobs, page lookup, AI suggestions, and draft, publish, review and ignore actions
 * on SEO fields. Page endpoints first load the page through SeoContentService and check read
 * access, which yields a 404 on failure, then check any higher access level, which yields a 403,
 * before passing the work to the content service or the review state store. Scan jobs are created
 * in the job store keyed to the current username and queued for background processing; the job
 * endpoints reject callers whose username differs from the job owner. Writes and review actions
 * compare the client's revision token with the page's current one, so an editor working on a stale
 * copy gets a 409 Conflict.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAnnotations;
using EPiServer.Security;
using EPiServer.Web;
using Talrinix.Optimizely.AIAssistant.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Talrinix.Optimizely.AIAssistant.Administration;

/// <summary>
/// Back-end API for the SEO Manager frontend. Routed at /api/aiassistant/seo-manager/...
/// </summary>
[ApiController]
[Route("api/aiassistant/seo-manager")]
[Authorize(Policy = AIAssistantPolicies.SeoManagerAccess)]
public sealed class SeoManagerApiController : ControllerBase
{
    /// <summary>
    /// Options are read for the SignalR hub path and for the switches that enable the SEO manager
    /// and its AI suggestions.
    /// </summary>
    private readonly AIAssistantOptions _options;
    private readonly ISeoFieldResolver _seoFieldResolver;
    private readonly ISeoScanJobStore _jobStore;
    private readonly ISeoScanQueue _queue;
    private readonly IContentTypeRepository _contentTypeRepository;
    private readonly ISiteDefinitionRepository _siteDefinitionRepository;
    private readonly ILanguageBranchRepository _languageBranchRepository;
    private readonly IContentLoader _contentLoader;
    private readonly SeoContentService _seoContentService;
    private readonly SeoReviewStateStore _reviewStateStore;

    public SeoManagerApiController(
        ISeoFieldResolver seoFieldResolver,
        ISeoScanJobStore jobStore,
        ISeoScanQueue queue,
        IContentTypeRepository contentTypeRepository,
        ISiteDefinitionRepository siteDefinitionRepository,
        ILanguageBranchRepository languageBranchRepository,
        IContentLoader contentLoader,
        SeoContentService seoContentService,
        SeoReviewStateStore reviewStateStore,
        IOptions<AIAssistantOptions> options)
    {
        _seoFieldResolver = seoFieldResolver;
        _jobStore = jobStore;
        _queue = queue;
        _contentTypeRepository = contentTypeRepository;
        _siteDefinitionRepository = siteDefinitionRepository;
        _languageBranchRepository = languageBranchRepository;
        _contentLoader = contentLoader;
        _seoContentService = seoContentService;
        _reviewStateStore = reviewStateStore;
        // The options value is read once when the controller is constructed and reused by every
        // action on this instance.
        _options = options.Value;
    }

    /// <summary>
    /// Returns the filter values the frontend needs to populate its dropdowns: configured
    /// sites, page types, page sizes and the optional SEO fields. The language catalogue
    /// lives with each site and is served by the site filters request.
    /// </summary>
    [HttpGet("options")]
    public IActionResult GetOptions()
    {
        var discoveredSites = _siteDefinitionRepository.List().ToList();
        // When the repository lists no sites, the current site is used so that a single-site
        // install still shows one entry.
        if (discoveredSites.Count == 0 && SiteDefinition.Current is not null)
        {
            discoveredSites.Add(SiteDefinition.Current);
        }

        // Only content types whose model type derives from PageData are offered; types without a
        // model type are skipped. Names are sorted case-insensitively in the current culture.
        var pageTypes = _contentTypeRepository.List()
            .Where(x => x?.ModelType is not null && typeof(PageData).IsAssignableFrom(x.ModelType))
            .Select(x => new { id = x.ID, name = GetPageTypeDisplayName(x) })
            .OrderBy(x => x.name, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        // Sites whose start page the user cannot read in its default language are hidden.
        // OrderByDescending on a bool puts true first, so a site with a "*" host comes before the
        // others. For example, "B" with "*" and "A" without it are returned as B, A.
        var sites = discoveredSites
            .Where(site => CanReadPage(site.StartPage))
            .OrderByDescending(site => site.Hosts.Any(host => host.Name == "*"))
            .ThenBy(site => site.Name)
            .Select(x => new
            {
                id = x.Id.ToString(),
                name = x.Name,
                rootContentId = x.StartPage.ID
            })
            .ToList();

        // Languages and subtrees are returned empty here because the site filters endpoint
        // supplies them per site. Field keys are lowercase enum names such as "title", which are
        // the values IsSupportedField accepts.
        return Ok(new
        {
            signalRHubPath = _options.SignalRHubPath,
            sites,
            languages = Array.Empty<object>(),
            subtrees = Array.Empty<object>(),
            pageTypes,
            pageSizes = new[] { 20, 50, 100 },
            logicalFields = new[]
            {
                new { key = SeoFieldType.Title.ToString().ToLowerInvariant(), label = "SEO title" },
                new { key = SeoFieldType.Description.ToString().ToLowerInvariant(), label = "SEO description" },
                new { key = SeoFieldType.Keywords.ToString().ToLowerInvariant(), label = "SEO keywords" }
            }
        });
    }

    /// <summary>
    /// Picks a display name in this order: the DisplayName of the ContentType attribute declared
    /// directly on the model class (inherited attributes are ignored), then the stored DisplayName
    /// when it differs from the type's Name, and finally LocalizedName.
    /// </summary>
    private static string GetPageTypeDisplayName(ContentType contentType)
    {
        var modelType = contentType.ModelType;
        var attributeDisplayName = modelType?.GetCustomAttribute<ContentTypeAttribute>(false)?.DisplayName;
        if (!string.IsNullOrWhiteSpace(attributeDisplayName))
        {
            return attributeDisplayName;
        }

        var displayName = contentType.DisplayName;
        if (!string.IsNullOrWhiteSpace(displayName) &&
            !string.Equals(displayName, contentType.Name, StringComparison.Ordinal))
        {
            return displayName;
        }

        return contentType.LocalizedName;
    }

    /// <summary>
    /// Returns the site's languages and its page tree, loaded to a bounded depth and ordered
    /// by name. The tree is left out when the client already holds the same tree key.
    /// </summary>
    [HttpGet("sites/{siteId}/filters")]
    public IActionResult GetSiteFilters(string siteId, [FromQuery] string? language = null, [FromQuery] string[]? cachedTree = null)
    {
        // A blank siteId resolves to the current site, and an unknown one resolves to null.
        var site = ResolveSite(siteId);
        if (site is null)
        {
            return NotFound(new { code = "site_not_found", message = "The selected site could not be found." });
        }

        var languages = ResolveSiteLanguages(site).ToList();
        // selectedLanguage is null when the site has no enabled languages. In that case the root
        // is loaded in its default language.
        var selectedLanguage = SelectLanguageForSubtree(language, languages);
        var root = TryGetPageForLanguage(site.StartPage, selectedLanguage);
        // A missing root and an unreadable root both produce the same bare 404.
        if (root is null || !SeoContentService.HasAccess(root, User, AccessLevel.Read))
        {
            return NotFound();
        }

        // The key joins the site ID, the root GUID (both in "N" format, which is 32 hex digits
        // with no dashes), the requested culture and the culture actually loaded. If "fr" falls
        // back to an English master, the key ends ":fr:en" rather than ":fr:fr", so a fallback
        // tree never matches a cached localized tree.
        var treeIdentity = $"{site.Id:N}:{root.ContentGuid:N}:{selectedLanguage}:{root.Language.Name}";
        // The client may send several cached keys, and any ordinal match counts. When one matches,
        // subtrees is returned as null and the client keeps its own copy.
        var cacheIsValid = cachedTree is not null && cachedTree.Contains(treeIdentity, StringComparer.Ordinal);

        return Ok(new
        {
            siteId = site.Id.ToString(),
            language = selectedLanguage,
            languages,
            treeKey = treeIdentity,
            subtrees = cacheIsValid
                ? null
                : new[] { BuildSubtreeNode(root, selectedLanguage, maxDepth: 8) }
        });
    }

    /// <summary>
    /// Queue a background crawl. The HTTP request returns immediately with a jobId;
    /// progress and results are streamed through the SEO SignalR hub (or polled via
    /// <see cref="GetJob"/>/<see cref="GetResults"/>).
    /// </summary>
    [HttpPost("scans")]
    public IActionResult StartScan([FromBody] SeoScanStartRequest? request)
    {
        if (request?.Scope is null)
        {
            return BadRequest("Scope is required.");
        }
        if (string.IsNullOrWhiteSpace(request.Scope.Language))
        {
            return BadRequest("Scope.language is required.");
        }

        // A missing or non-positive root ID falls back to the start page of the resolved site, or
        // to the current site when siteId does not match any site.
        if (request.Scope.RootContentId <= 0)
        {
            var site = ResolveSite(request.Scope.SiteId);
            request.Scope.RootContentId = (site ?? SiteDefinition.Current).StartPage.ID;
        }

        // The root must be readable in the requested language, which falls back to the default
        // language. Otherwise the caller gets a 404.
        if (!CanReadPage(new ContentReference(request.Scope.RootContentId), request.Scope.Language))
        {
            return NotFound();
        }

        var owner = GetCurrentUsername();
        // The store is given the owner and the client's RequestId and may return a job it already
        // holds. Only a job still in the Queued state is enqueued, and that check happens under
        // the job's SyncRoot so that it cannot interleave with other code that locks the same
        // object.
        var job = _jobStore.CreateOrReuse(owner, request.RequestId, request.Scope);
        lock (job.SyncRoot)
        {
            if (job.Status == SeoScanJobStatus.Queued)
            {
                // Only the first requesting principal is kept. A reused job keeps its original
                // user.
                job.RequestingUser ??= User;
                _queue.Enqueue(job.JobId);
            }
        }

        // The response is 202 Accepted with the job's current status in lowercase, for example
        // "queued".
        return Accepted(new
        {
            jobId = job.JobId,
            type = "scan",
            status = job.Status.ToString().ToLowerInvariant()
        });
    }

    [HttpGet("jobs/{jobId}")]
    public IActionResult GetJob(string jobId)
    {
        if (!TryGetOwnedJob(jobId, out var job, out var errorResult))
        {
            return errorResult!;
        }

        // The owner check runs before the snapshot is returned, so one user cannot read another
        // user's job.
        return Ok(_jobStore.GetSnapshot(job));
    }

    [HttpGet("scans/{jobId}/results")]
    public IActionResult GetResults(string jobId, [FromQuery] int cursor = 0, [FromQuery] int limit = 20)
    {
        if (!TryGetOwnedJob(jobId, out var job, out var errorResult))
        {
            return errorResult!;
        }

        // limit is capped at 100 but has no lower bound here, so zero or negative values reach the
        // store unchanged.
        if (limit > 100)
        {
            limit = 100;
        }

        var positionedPage = _jobStore.GetResults(job, cursor, limit);
        // Results the user cannot read in their language are dropped, but consumedCursor still
        // counts them. With cursor 20 and 20 stored results of which 3 are unreadable, the client
        // receives 17 results and consumedCursor is 40. A negative cursor is counted as 0.
        var results = positionedPage.Results
            .Where(result => CanReadPage(new ContentReference(result.ContentId), result.Language))
            .ToList();
        var consumedCursor = Math.Max(cursor, 0) + positionedPage.Results.Count;
        return Ok(new
        {
            results,
            nextCursor = positionedPage.NextCursor,
            consumedCursor,
            snapshotSequence = positionedPage.SnapshotSequence
        });
    }

    [HttpPost("jobs/{jobId}/cancel")]
    public IActionResult CancelScan(string jobId)
    {
        if (!TryGetOwnedJob(jobId, out var job, out var errorResult))
        {
            return errorResult!;
        }

        var cancelled = _jobStore.TryCancel(job);
        // The status comes from a fresh snapshot taken after the cancel attempt, so it reflects
        // any change that TryCancel made.
        return Ok(new { jobId, cancelled, status = _jobStore.GetSnapshot(job).Status });
    }

    [HttpGet("pages/{contentGuid}")]
    public IActionResult GetPage(string contentGuid, [FromQuery] string language)
    {
        if (!Guid.TryParse(contentGuid, out var pageGuid))
        {
            return BadRequest("Invalid contentGuid.");
        }

        // language comes from the query string and may be null. TryGetPage decides what a missing
        // language means.
        var accessError = GetPageAccessError(pageGuid, language, AccessLevel.Read, out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        return Ok(_seoContentService.BuildPageDetails(page));
    }

    [HttpGet("pages/by-url")]
    public IActionResult GetPageByUrl([FromQuery] string? url)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)
            || !Uri.TryCreate($"{Request.Scheme}://{Request.Host.ToUriComponent()}", UriKind.Absolute, out var currentOrigin)
            || uri.Scheme != currentOrigin.Scheme
            || !string.Equals(uri.IdnHost, currentOrigin.IdnHost, StringComparison.OrdinalIgnoreCase)
            || uri.Port != currentOrigin.Port
            || !string.IsNullOrEmpty(uri.UserInfo))
        {
            return BadRequest(new { message = "Use a preview URL on the CMS origin." });
        }

        PageData? page;
        // Preview-style URLs are parsed for a content link and language first. Any other URL goes
        // through general page URL resolution.
        if (_seoContentService.TryParsePreviewPageUrl(uri, out var previewContentLink, out var previewLanguage))
        {
            if (!_seoContentService.TryGetSitePage(previewContentLink, previewLanguage, out page)
                || !SeoContentService.HasAccess(page, User, AccessLevel.Read))
            {
                return PreviewPageNotFound();
            }
        }
        else
        {
            // After the resolved page passes a read check, it is loaded again by GUID and its own
            // language through GetPageAccessError, so both branches end with a page obtained from
            // TryGetPage.
            var resolvedPage = _seoContentService.ResolvePageUrl(uri);
            if (resolvedPage is null || !SeoContentService.HasAccess(resolvedPage, User, AccessLevel.Read))
            {
                return PreviewPageNotFound();
            }

            var accessError = GetPageAccessError(resolvedPage.ContentGuid, resolvedPage.Language.Name, AccessLevel.Read, out page);
            if (accessError is not null)
            {
                return accessError;
            }
        }

        return Ok(_seoContentService.BuildPageDetails(page));
    }

    /// <summary>
    /// Both URL branches share this 404 response, so an unresolved URL and an unreadable page look
    /// the same to the client.
    /// </summary>
    private NotFoundObjectResult PreviewPageNotFound() =>
        NotFound(new { message = "The preview URL does not resolve to a CMS page you can read." });

    /// <summary>
    /// The body is capped at 64 KB. The route's guid constraint means a malformed GUID matches no
    /// route, unlike the other page endpoints, which parse the GUID themselves and return a 400.
    /// </summary>
    [HttpPost("pages/{contentGuid:guid}/suggest")]
    [RequestSizeLimit(64 * 1024)]
    public async Task<IActionResult> Suggest(
        Guid contentGuid,
        [FromBody] SeoSuggestRequest? request,
        [FromServices] SeoSuggestionService suggestions,
        [FromServices] ILogger<SeoManagerApiController> logger,
        CancellationToken cancellationToken)
    {
        // Checks run in this order: feature off gives 404, AI off or site disabled gives 403,
        // missing body gives 400, then page access. Only Read access is required to request
        // suggestions.
        if (!_options.EnableSeoManager)
        {
            return NotFound();
        }

        if (!_options.EnableAIForSeoManager || HelperService.IsSiteDisabled(_options))
        {
            return StatusCode(StatusCodes.Status403Forbidden, new
            {
                code = "seo_suggestions_disabled",
                message = "AI suggestions are disabled for this site."
            });
        }

        if (request is null)
        {
            return BadRequest("Request body is required.");
        }

        var accessError = GetPageAccessError(
            contentGuid,
            request.Language,
            AccessLevel.Read,
            out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        try
        {
            // The revision token is checked before the AI call, so a stale editor gets a 409
            // without an AI request being made.
            _seoContentService.ValidateRevisionToken(page, request.ExpectedRevisionToken);
            return Ok(await suggestions.SuggestAsync(page, request, User, cancellationToken));
        }
        catch (ValidationException error)
        {
            return BadRequest(new { code = "seo_suggestion_invalid_request", message = error.Message });
        }
        catch (SeoRevisionConflictException)
        {
            return Conflict(new
            {
                code = "revision_conflict",
                message = "A newer page revision exists. Reopen the page before generating suggestions."
            });
        }
        catch (Exception error) when (
            error is HttpRequestException or JsonException
            || (error is OperationCanceledException && !cancellationToken.IsCancellationRequested))
        {
            logger.LogWarning(
                error,
                "SEO suggestion failed for page {ContentId}, language {Language}.",
                page.ContentLink.ID,
                page.Language.Name);
            var isTimeout = error is OperationCanceledException;
            return StatusCode(isTimeout ? StatusCodes.Status504GatewayTimeout : StatusCodes.Status502BadGateway, new
            {
                code = "seo_suggestion_unavailable",
                message = isTimeout ? "The AI request timed out. Try again." : error.Message
            });
        }
    }

    [HttpPost("pages/{contentGuid}/save-draft")]
    public IActionResult SaveDraft(string contentGuid, [FromBody] SeoSaveDraftRequest? request)
    {
        if (!Guid.TryParse(contentGuid, out var pageGuid))
        {
            return BadRequest("Invalid contentGuid.");
        }

        if (request is null)
        {
            return BadRequest("Request body is required.");
        }

        // Saving a draft requires Edit access. The content service reports rule failures with a
        // ValidationException (400) and stale tokens with a SeoRevisionConflictException (409).
        var accessError = GetPageAccessError(
            pageGuid,
            request.Language,
            AccessLevel.Edit,
            out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        try
        {
            var details = _seoContentService.SaveDraft(page, request);
            return Ok(details);
        }
        catch (ValidationException error)
        {
            return BadRequest(new { code = "validation_failed", message = error.Message });
        }
        catch (SeoRevisionConflictException error)
        {
            return Conflict(new { code = "revision_conflict", message = error.Message });
        }
    }

    [HttpPost("pages/{contentGuid}/publish")]
    public IActionResult Publish(string contentGuid, [FromBody] SeoPublishRequest? request)
    {
        if (!Guid.TryParse(contentGuid, out var pageGuid))
        {
            return BadRequest("Invalid contentGuid.");
        }

        if (request is null)
        {
            return BadRequest("Request body is required.");
        }

        // Publishing requires the Publish access level, which is stricter than the Edit level used
        // for drafts.
        var accessError = GetPageAccessError(
            pageGuid,
            request.Language,
            AccessLevel.Publish,
            out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        try
        {
            var details = _seoContentService.Publish(page, request);
            return Ok(details);
        }
        catch (ValidationException error)
        {
            return BadRequest(new { code = "validation_failed", message = error.Message });
        }
        catch (SeoRevisionConflictException error)
        {
            return Conflict(new { code = "revision_conflict", message = error.Message });
        }
    }

    /// <summary>
    /// This endpoint reuses SeoPublishRequest but reads only Language and ExpectedRevisionToken,
    /// and it requires Edit access.
    /// </summary>
    [HttpPut("pages/{contentGuid}/review")]
    public IActionResult MarkReviewed(string contentGuid, [FromBody] SeoPublishRequest? request)
    {
        if (!Guid.TryParse(contentGuid, out var pageGuid))
        {
            return BadRequest("Invalid contentGuid.");
        }

        if (request is null)
        {
            return BadRequest("Request body is required.");
        }

        var accessError = GetPageAccessError(
            pageGuid,
            request.Language,
            AccessLevel.Edit,
            out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        var existing = _seoContentService.BuildPageDetails(page);
        // The expected token is compared ordinally with the token built from the page as currently
        // stored. A mismatch returns a 409 that names both tokens.
        if (!string.Equals(existing.RevisionToken, request.ExpectedRevisionToken, StringComparison.Ordinal))
        {
            return Conflict(new
            {
                code = "revision_conflict",
                message = $"Revision mismatch. Expected '{request.ExpectedRevisionToken}', current '{existing.RevisionToken}'."
            });
        }

        // Approval is recorded against the current revision token. The page details are then
        // rebuilt so that the response includes the new review state.
        _reviewStateStore.MarkApproved(page.ContentGuid, page.Language.Name, existing.RevisionToken, GetCurrentUsername());
        return Ok(_seoContentService.BuildPageDetails(page));
    }

    [HttpPut("pages/{contentGuid}/ignored-fields/{field}")]
    public IActionResult IgnoreField(
        string contentGuid,
        string field,
        [FromBody] SeoIgnoreFieldRequest? request)
    {
        if (!Guid.TryParse(contentGuid, out var pageGuid))
        {
            return BadRequest("Invalid contentGuid.");
        }

        // The route value is checked after trimming and lowercasing, but the raw string is what
        // gets passed to the store.
        if (!IsSupportedField(field))
        {
            return BadRequest("Unsupported field.");
        }

        // The null-conditional operator also covers a missing body, which produces the same 400 as
        // a blank language.
        if (string.IsNullOrWhiteSpace(request?.Language))
        {
            return BadRequest("Language is required.");
        }

        var accessError = GetPageAccessError(
            pageGuid,
            request.Language,
            AccessLevel.Edit,
            out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        _reviewStateStore.SetIgnored(
            page.ContentGuid,
            page.Language.Name,
            field,
            GetCurrentUsername(),
            request.Reason);
        return Ok(_seoContentService.BuildPageDetails(page));
    }

    [HttpDelete("pages/{contentGuid}/ignored-fields/{field}")]
    public IActionResult RestoreField(string contentGuid, string field, [FromQuery] string language)
    {
        if (!Guid.TryParse(contentGuid, out var pageGuid))
        {
            return BadRequest("Invalid contentGuid.");
        }

        if (!IsSupportedField(field))
        {
            return BadRequest("Unsupported field.");
        }

        // The language for a restore comes from the query string because a DELETE request here has
        // no body.
        if (string.IsNullOrWhiteSpace(language))
        {
            return BadRequest("Language is required.");
        }

        var accessError = GetPageAccessError(
            pageGuid,
            language,
            AccessLevel.Edit,
            out var page);
        if (accessError is not null)
        {
            return accessError;
        }

        _reviewStateStore.RestoreIgnored(page.ContentGuid, page.Language.Name, field);
        return Ok(_seoContentService.BuildPageDetails(page));
    }

    /// <summary>
    /// Diagnostic endpoint: shows which optional SEO fields the resolver maps for a given
    /// page (or block) CLR type.
    /// </summary>
    [HttpGet("field-mapping")]
    public IActionResult GetFieldMapping([FromQuery] string? contentType)
    {
        if (string.IsNullOrWhiteSpace(contentType))
        {
            return BadRequest("Query parameter 'contentType' is required.");
        }

        // A type name that cannot be resolved returns a 404 with a message, which is distinct from
        // a missing parameter (400).
        var clrType = ResolveType(contentType);
        if (clrType is null)
        {
            return NotFound($"Could not resolve content type '{contentType}'.");
        }

        // Field keys are lowercase enum names, and each value is the name of the mapped property.
        // Any errors the resolver reports are returned alongside the mapping.
        var mapping = _seoFieldResolver.Resolve(clrType);
        return Ok(new
        {
            contentType = clrType.FullName,
            fields = mapping.Fields.ToDictionary(
                pair => pair.Key.ToString().ToLowerInvariant(),
                pair => pair.Value.Name),
            errors = mapping.ValidationErrors
        });
    }

    /// <summary>
    /// A missing page and an unreadable page both produce the same 404. Only after that does a
    /// higher requiredAccess get checked, which yields a 403. The out page is meaningful only when
    /// the method returns null.
    /// </summary>
    private IActionResult? GetPageAccessError(Guid contentGuid, string? language, AccessLevel requiredAccess, out PageData page)
    {
        if (!_seoContentService.TryGetPage(contentGuid, language, out page) ||
            !SeoContentService.HasAccess(page, User, AccessLevel.Read))
        {
            return NotFound(new { code = "page_not_found", message = "The requested page could not be found in the selected language." });
        }

        return requiredAccess != AccessLevel.Read && !SeoContentService.HasAccess(page, User, requiredAccess)
            ? Forbid()
            : null;
    }

    /// <summary>
    /// Type.GetType handles assembly-qualified names and types in the calling or core assemblies.
    /// Otherwise every loaded assembly is searched by full name, the first match wins, and null
    /// means no match. No lookup throws.
    /// </summary>
    private static Type? ResolveType(string typeName)
    {
        var direct = Type.GetType(typeName, throwOnError: false);
        if (direct is not null) return direct;

        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            var found = assembly.GetType(typeName, throwOnError: false);
            if (found is not null) return found;
        }

        return null;
    }

    /// <summary>
    /// When the identity has no name, "unknown" is used as the job owner and reviewer name.
    /// </summary>
    private string GetCurrentUsername() => User.Identity?.Name ?? "unknown";

    /// <summary>
    /// A missing or expired job returns 404, and a job whose owner differs from the caller's name,
    /// compared without regard to case, returns 403.
    /// </summary>
    private bool TryGetOwnedJob(string jobId, out SeoScanJob job, out IActionResult? errorResult)
    {
        errorResult = null;
        if (!_jobStore.TryGet(jobId, out job))
        {
            errorResult = NotFound(new { code = "job_not_found", message = "The job does not exist or has expired." });
            return false;
        }

        if (!string.Equals(job.Owner, GetCurrentUsername(), StringComparison.OrdinalIgnoreCase))
        {
            errorResult = Forbid();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Accepts "title", "description" or "keywords" after trimming, in any case, so " Title "
    /// passes. Null returns false.
    /// </summary>
    private static bool IsSupportedField(string? field)
    {
        switch (field?.Trim().ToLowerInvariant())
        {
            case "title":
            case "description":
            case "keywords":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Guid.ToString() produces lowercase "D" format, so the case-insensitive comparison lets an
    /// uppercase ID match. An unmatched ID returns null.
    /// </summary>
    private SiteDefinition? ResolveSite(string? siteId)
    {
        if (string.IsNullOrWhiteSpace(siteId))
        {
            return SiteDefinition.Current;
        }

        var sites = _siteDefinitionRepository.List();
        return sites.FirstOrDefault(x => x.Id.ToString().Equals(siteId, StringComparison.OrdinalIgnoreCase));
    }

    private IReadOnlyList<SeoSiteLanguageOption> ResolveSiteLanguages(SiteDefinition site)
    {
        // Prefer language branches that actually exist for the site root content item. This avoids
        // offering languages like French on sites that only have English content.
        var startPage = TryGetPageForLanguage(site.StartPage, null);
        var existingLanguages = startPage?.ExistingLanguages
            .Select(culture => culture.Name)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

        // If the start page cannot be loaded, or it reports no existing languages, every enabled
        // branch is offered. Branches are sorted by display name.
        return _languageBranchRepository.ListEnabled()
            .Where(branch => existingLanguages is null || existingLanguages.Count == 0 ||
                             existingLanguages.Contains(branch.Culture.Name))
            .OrderBy(branch => branch.Name)
            .Select(branch => new SeoSiteLanguageOption
            {
                Id = branch.LanguageID,
                Name = branch.Name,
                Culture = branch.Culture.Name
            })
            .ToList();
    }

    /// <summary>
    /// The requested value is trimmed and matched against culture, language ID or name, ignoring
    /// case, so "EN " matches culture "en". Without a match the first listed culture is used, and
    /// an empty list gives null.
    /// </summary>
    private static string? SelectLanguageForSubtree(string? requestedLanguage, IReadOnlyList<SeoSiteLanguageOption> siteLanguages)
    {
        if (!string.IsNullOrWhiteSpace(requestedLanguage))
        {
            var normalizedRequested = requestedLanguage.Trim();
            var matchingLanguage = siteLanguages.FirstOrDefault(x =>
                string.Equals(x.Culture, normalizedRequested, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(x.Id, normalizedRequested, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(x.Name, normalizedRequested, StringComparison.OrdinalIgnoreCase));

            if (matchingLanguage is not null)
            {
                return matchingLanguage.Culture;
            }
        }

        return siteLanguages.FirstOrDefault()?.Culture;
    }

    /// <summary>
    /// The request's abort token is checked at every node, so a client that disconnects stops the
    /// recursive walk with an exception instead of letting it finish. Unreadable children are
    /// skipped together with their whole subtrees.
    /// </summary>
    private SeoSubtreeOption BuildSubtreeNode(PageData page, string? language, int maxDepth, int depth = 0)
    {
        HttpContext.RequestAborted.ThrowIfCancellationRequested();
        var node = new SeoSubtreeOption
        {
            Id = page.ContentLink.ID,
            ContentGuid = page.ContentGuid,
            Name = page.Name
        };

        // Children are loaded directly, without a HasChildren check, until maxDepth is reached.
        if (depth < maxDepth)
        {
            var children = GetChildrenForLanguage(page.ContentLink, language)
                .Where(child => SeoContentService.HasAccess(child, User, AccessLevel.Read));
            foreach (var child in children.OrderBy(x => x.Name))
            {
                node.Subpages.Add(BuildSubtreeNode(child, language, maxDepth, depth + 1));
            }
        }

        return node;
    }

    /// <summary>
    /// Loads the page in the given language, falling back to its default language, and reports
    /// whether the user has Read access. A page that cannot be loaded counts as unreadable.
    /// </summary>
    private bool CanReadPage(ContentReference contentReference, string? language = null)
    {
        var page = TryGetPageForLanguage(contentReference, language);
        return page is not null && SeoContentService.HasAccess(page, User, AccessLevel.Read);
    }

    /// <summary>
    /// The default-language load is used both when the culture name is invalid and when the page
    /// has no version in that culture. The returned page's Language shows which one was loaded.
    /// </summary>
    private PageData? TryGetPageForLanguage(ContentReference contentReference, string? language)
    {
        if (!string.IsNullOrWhiteSpace(language))
        {
            try
            {
                var requested = CultureInfo.GetCultureInfo(language);
                if (_contentLoader.TryGet(contentReference, requested, out PageData? localized))
                {
                    return localized;
                }
            }
            catch (CultureNotFoundException)
            {
                // Invalid language request; fall back to the master content below
                // so the rest of the flow still has something to work with.
            }
        }

        if (_contentLoader.TryGet(contentReference, out PageData? page))
        {
            return page;
        }

        return null;
    }

    /// <summary>
    /// Children are listed in the requested culture when the culture name is valid, and otherwise
    /// in the loader's default language.
    /// </summary>
    private IEnumerable<PageData> GetChildrenForLanguage(ContentReference parent, string? language)
    {
        if (!string.IsNullOrWhiteSpace(language))
        {
            try
            {
                var requested = CultureInfo.GetCultureInfo(language);
                return _contentLoader.GetChildren<PageData>(parent, requested);
            }
            catch (CultureNotFoundException)
            {
                // Same fallback as TryGetPageForLanguage.
            }
        }

        return _contentLoader.GetChildren<PageData>(parent);
    }

    /// <summary>
    /// Id holds the branch's LanguageID, and Culture is the value that SelectLanguageForSubtree
    /// returns and that page lookups use.
    /// </summary>
    private sealed class SeoSiteLanguageOption
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Culture { get; set; } = string.Empty;
    }

    /// <summary>
    /// A serialized page-tree node in which Subpages holds the readable children, sorted by name,
    /// down to the depth limit.
    /// </summary>
    private sealed class SeoSubtreeOption
    {
        public int Id { get; set; }
        public Guid ContentGuid { get; set; }
        public string Name { get; set; } = string.Empty;
        public List<SeoSubtreeOption> Subpages { get; set; } = new();
    }
}

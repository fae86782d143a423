/*
 * Loads CMS pages for SEO review, builds a details view of their title, description and keywords
 * fields, and saves drafts or publishes them. Pages are found by GUID, by public URL or by a CMS
 * edit-mode URL. The GUID lookup and TryGetSitePage accept a page only when it is a site start
 * page or sits under one. BuildPageDetails combines the resolver's field mapping, ignore flags and
 * review state from the store, rule checks, fallback text and CMS URLs. SaveDraft and Publish both
 * compare a revision token for the loaded version before writing, and both return fresh details
 * built from the saved version.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.HtmlParsing;
using EPiServer.Security;
using EPiServer.Web;
using EPiServer.Web.Routing;

namespace Talrinix.Optimizely.AIAssistant.Services;

public sealed class SeoContentService
{
    private readonly IContentLoader _contentLoader;
    private readonly IContentRepository _contentRepository;
    private readonly IContentVersionRepository _contentVersionRepository;
    private readonly ISiteDefinitionRepository _siteDefinitionRepository;
    private readonly ISeoFieldResolver _seoFieldResolver;
    private readonly UrlResolver _urlResolver;
    private readonly UIPathResolver _uiPathResolver;
    /// <summary>
    /// Queried per content GUID and language, with a field name for ignore flags or a revision
    /// token for review state.
    /// </summary>
    private readonly SeoReviewStateStore _reviewStateStore;

    public SeoContentService(
        IContentLoader contentLoader,
        IContentRepository contentRepository,
        IContentVersionRepository contentVersionRepository,
        ISiteDefinitionRepository siteDefinitionRepository,
        ISeoFieldResolver seoFieldResolver,
        UrlResolver urlResolver,
        UIPathResolver uiPathResolver,
        SeoReviewStateStore reviewStateStore)
    {
        _contentLoader = contentLoader;
        _contentRepository = contentRepository;
        _contentVersionRepository = contentVersionRepository;
        _siteDefinitionRepository = siteDefinitionRepository;
        _seoFieldResolver = seoFieldResolver;
        _urlResolver = urlResolver;
        _uiPathResolver = uiPathResolver;
        _reviewStateStore = reviewStateStore;
    }

    /// <summary>
    /// Maps the GUID to a versionless site page reference, then loads that page's common draft or
    /// published version in the given language. Returns false when the GUID is unknown or the page
    /// is outside every site.
    /// </summary>
    public bool TryGetPage(Guid contentGuid, string language, out PageData page)
    {
        page = null;
        var pageReference = ResolvePageReferenceByGuid(contentGuid);
        if (pageReference == null)
        {
            return false;
        }

        return TryGetPage(pageReference, language, out page);
    }

    /// <summary>
    /// Routes the URL's path and query with any fragment dropped, with wildcard host matching
    /// enabled. Returns null when nothing routes or the routed content is not a page.
    /// </summary>
    internal PageData ResolvePageUrl(Uri url)
    {
        return _urlResolver.Route(
            new UrlBuilder(url.GetLeftPart(UriPartial.Path) + url.Query),
            new RouteArguments { MatchWildcardHost = true })?.Content as PageData;
    }

    /// <summary>
    /// Parses an edit-mode URL under the CMS UI 'Content/' path. The first segment is a culture and
    /// the last holds a context that ends in ',,' plus a content reference. For example, a path
    /// ending in 'Content/en/...,,42_7' yields language 'en' and pageLink 42 with the version part
    /// removed.
    /// </summary>
    internal bool TryParsePreviewPageUrl(Uri url, out ContentReference pageLink, out string language)
    {
        pageLink = ContentReference.EmptyReference;
        language = string.Empty;

        // Trimming and then re-appending the slash leaves exactly one trailing slash, whether or
        // not CombineWithUI returns one.
        var contentModuleUrl = string.Concat(_uiPathResolver.CombineWithUI("Content/").TrimEnd('/'), "/");
        if (!url.AbsolutePath.StartsWith(contentModuleUrl, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        // At least two segments are needed, the culture first and the context last, and an empty
        // culture segment is rejected.
        var segments = url.AbsolutePath[contentModuleUrl.Length..].TrimEnd('/').Split('/');
        if (segments.Length < 2 || segments[0].Length == 0)
        {
            return false;
        }

        var context = Uri.UnescapeDataString(segments[^1]);
        // LastIndexOf takes the reference after the final ',,'. A missing separator, an unparsable
        // reference or an ID of zero or below rejects the URL.
        var separator = context.LastIndexOf(",,", StringComparison.Ordinal);
        if (separator < 0 ||
            !ContentReference.TryParse(context.AsSpan(separator + 2), out var parsedReference) ||
            parsedReference.ID <= 0)
        {
            return false;
        }

        try
        {
            // Normalizes the culture to its canonical name. An unknown culture fails the whole
            // parse instead of leaving a bad language behind.
            language = CultureInfo.GetCultureInfo(Uri.UnescapeDataString(segments[0])).Name;
        }
        catch (CultureNotFoundException)
        {
            return false;
        }

        // The version part is stripped so that later loads choose the draft or published version
        // themselves.
        pageLink = parsedReference.ToReferenceWithoutVersion();
        return true;
    }

    /// <summary>
    /// Because of the short-circuit, IsSitePage runs only after a page has loaded, so page is never
    /// null there.
    /// </summary>
    internal bool TryGetSitePage(ContentReference pageLink, string language, out PageData page)
        => TryGetPage(pageLink, language, out page) && IsSitePage(page.ContentLink);

    /// <summary>
    /// With no language given, the page is loaded once only to learn the language the loader
    /// returns. After that the common draft wins over the published version, so unpublished SEO
    /// edits are what gets shown. Returns false when neither version exists in that language.
    /// </summary>
    internal bool TryGetPage(ContentReference pageLink, string language, out PageData page)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            if (!_contentLoader.TryGet(pageLink, out page))
            {
                return false;
            }

            language = page.Language.Name;
        }

        var version = _contentVersionRepository.LoadCommonDraft(pageLink, language) ??
                      _contentVersionRepository.LoadPublished(pageLink, language);
        // Resetting page means a false result never leaves the earlier language-probe page in the
        // out value.
        page = null;
        return version != null && _contentLoader.TryGet(version.ContentLink, out page);
    }

    /// <summary>
    /// Returns null for an unknown GUID, for content that is not a page, or for a page outside
    /// every site.
    /// </summary>
    private ContentReference ResolvePageReferenceByGuid(Guid contentGuid)
    {
        if (!_contentLoader.TryGet(contentGuid, out PageData page))
        {
            return null;
        }

        return IsSitePage(page.ContentLink) ? page.ContentLink.ToReferenceWithoutVersion() : null;
    }

    private bool IsSitePage(ContentReference pageLink)
    {
        // Collects the start page IDs of all defined sites plus the current site and skips empty
        // references. It compares IDs only, so version numbers don't matter.
        var roots = _siteDefinitionRepository.List()
            .Select(site => site.StartPage)
            .Append(SiteDefinition.Current.StartPage)
            .Where(root => !ContentReference.IsNullOrEmpty(root))
            .Select(root => root.ID)
            .ToHashSet();
        // A page qualifies when it is itself a start page or when any of its ancestors is one.
        return roots.Contains(pageLink.ID) ||
               _contentLoader.GetAncestors(pageLink).Any(ancestor => roots.Contains(ancestor.ContentLink.ID));
    }

    /// <summary>
    /// Whether the principal has at least the given access to the page.
    /// </summary>
    internal static bool HasAccess(PageData page, IPrincipal user, AccessLevel accessLevel)
        => page.GetContentSecurityDescriptor().HasAccess(user, accessLevel);

    /// <summary>
    /// Builds one entry per SeoFieldType, so every field appears even when the content type maps no
    /// property to it (Configured false). Mapped fields carry their rule limits, their stored value
    /// and the fallback that would apply if the override were blank. A non-string property value
    /// becomes null. Findings, the token, review state and the URLs are all computed from this same
    /// page instance.
    /// </summary>
    public SeoPageDetails BuildPageDetails(PageData page)
    {
        var mapping = _seoFieldResolver.Resolve(page.GetOriginalType());
        var fields = new Dictionary<string, SeoFieldDetails>(StringComparer.OrdinalIgnoreCase);

        foreach (var field in Enum.GetValues<SeoFieldType>())
        {
            // Title becomes 'title', the same key the store is queried with and that
            // ParseSeoFieldType maps back.
            var fieldName = field.ToString().ToLowerInvariant();
            var ignored = _reviewStateStore.IsIgnored(page.ContentGuid, page.Language.Name, fieldName);

            if (!mapping.Fields.TryGetValue(field, out var property))
            {
                fields[fieldName] = new SeoFieldDetails
                {
                    Field = fieldName,
                    Configured = false,
                    PropertyName = null,
                    Value = null,
                    Ignored = ignored
                };
                continue;
            }

            // The fallback is read as if the override were blank, so the substitute text is shown
            // even while a value is set.
            var (fallbackProperty, fallbackValue) = ReadFallbackForOverride(page, mapping, field);
            var rule = SeoFieldRules.For(field);
            fields[fieldName] = new SeoFieldDetails
            {
                Field = fieldName,
                Configured = true,
                Required = rule.Required,
                FallbackValue = fallbackValue,
                FallbackProperty = fallbackProperty,
                ReviewBelowLength = rule.ReviewBelowLength,
                PropertyName = property.Name,
                MaxLength = rule.MaxLength,
                Value = property.GetValue(page) as string,
                Ignored = ignored
            };
        }

        // The token is computed once, so the review state lookup and the returned token describe
        // the same version.
        var revisionToken = CreateRevisionToken(page);
        var pageReferenceWithoutVersion = page.ContentLink.ToReferenceWithoutVersion();
        // The versionless reference gives the public URL. The result is empty when the page has no
        // URL.
        var path = _urlResolver.GetUrl(pageReferenceWithoutVersion, page.Language.Name) ?? string.Empty;
        // CanPublish below is false for 'never_published' and for the published version itself,
        // which matches the checks that Publish enforces.
        var status = GetPublicationStatus(page);

        return new SeoPageDetails
        {
            ContentGuid = page.ContentGuid,
            ContentId = page.ContentLink.ID,
            ContentTypeId = page.ContentTypeID,
            Language = page.Language.Name,
            Name = page.Name,
            Path = path,
            Breadcrumb = GetBreadcrumb(page),
            PublicationStatus = status,
            CanPublish = status != "never_published" && page.Status != VersionStatus.Published,
            PreviewUrl = GetPreviewUrl(page),
            EditUrl = GetEditUrl(page.ContentLink.ID, page.Language.Name),
            RevisionToken = revisionToken,
            ReviewState = _reviewStateStore.GetReviewState(page.ContentGuid, page.Language.Name, revisionToken),
            Fields = fields,
            Findings = GetFindings(page, mapping),
            MappingErrors = mapping.ValidationErrors.ToList(),
            ContentProperties = GetContentProperties(page).ToList()
        };
    }

    /// <summary>
    /// Configuration errors come first as 'config_error' findings, followed by the mapped fields in
    /// enum order. An ignored field adds an 'ignored' marker instead of being checked. Every other
    /// field is checked against its effective value: the override or, when that is blank, the first
    /// non-blank fallback. A null result from Check means the field passes and adds nothing.
    /// </summary>
    internal List<SeoScanFinding> GetFindings(PageData page, SeoFieldMapping mapping)
    {
        var findings = mapping.ValidationErrors
            .Select(error => new SeoScanFinding
            {
                Field = "configuration",
                Code = "config_error",
                Message = error
            })
            .ToList();

        foreach (var field in mapping.Fields.Keys.OrderBy(field => field))
        {
            var fieldName = field.ToString().ToLowerInvariant();
            if (_reviewStateStore.IsIgnored(page.ContentGuid, page.Language.Name, fieldName))
            {
                findings.Add(new SeoScanFinding
                {
                    Field = fieldName,
                    Code = "ignored",
                    Message = $"{field} ignored",
                    Ignored = true
                });
                continue;
            }

            var value = mapping.GetEffectiveValue(page, field);
            var rule = SeoFieldRules.For(field);
            var finding = rule.Check(field, value);
            if (finding != null)
            {
                findings.Add(finding);
            }
        }

        return findings;
    }

    /// <summary>
    /// Returns the fallback the page would use if its override were blank, or (null, null) when the
    /// field has no fallback candidates. A set override is cleared only on a writable clone, so the
    /// caller's page is not modified. The field must be present in mapping.Fields, because the
    /// indexer throws otherwise.
    /// </summary>
    internal static (string Property, string Value) ReadFallbackForOverride(
        PageData page,
        SeoFieldMapping mapping,
        SeoFieldType field)
    {
        if (!mapping.Fallbacks.TryGetValue(field, out var candidates) || candidates.Count == 0)
        {
            return (null, null);
        }

        var overrideProperty = mapping.Fields[field];
        if (!string.IsNullOrWhiteSpace((string)overrideProperty.GetValue(page)))
        {
            page = page.CreateWritableClone();
            overrideProperty.SetValue(page, null);
        }

        return mapping.ReadFallback(page, field);
    }

    /// <summary>
    /// The token is checked first, so a stale request throws even when it carries no changes.
    /// Unknown or unmapped change keys are skipped without error. The page is saved only when at
    /// least one value differs, and the saved version is then reloaded so the returned token
    /// reflects it.
    /// </summary>
    public SeoPageDetails SaveDraft(PageData page, SeoSaveDraftRequest request)
    {
        var mapping = _seoFieldResolver.Resolve(page.GetOriginalType());
        ValidateRevisionToken(page, request.ExpectedRevisionToken);

        if (request.Changes == null || request.Changes.Count == 0)
        {
            return BuildPageDetails(page);
        }

        // The version is reloaded from the repository and cloned, because the page passed in is
        // the loader's read-only instance.
        var clone = _contentRepository.Get<PageData>(page.ContentLink).CreateWritableClone();
        if (clone is null)
        {
            throw new InvalidOperationException("Unable to create writable clone for the selected page.");
        }

        var hasChanges = false;
        foreach (var change in request.Changes)
        {
            var field = ParseSeoFieldType(change.Key);
            if (field is null)
            {
                continue;
            }

            if (!mapping.Fields.TryGetValue(field.Value, out var property))
            {
                continue;
            }

            var current = (string)property.GetValue(clone);
            var next = change.Value ?? string.Empty;

            // Null and empty compare equal. For example, current null and change '' write nothing,
            // while current 'A' and change 'B' write 'B'.
            if (!string.Equals(current ?? string.Empty, next, StringComparison.Ordinal))
            {
                // The raw change value is stored, so a null stays null rather than becoming the
                // normalized empty string.
                property.SetValue(clone, change.Value);
                hasChanges = true;
            }
        }

        if (!hasChanges)
        {
            return BuildPageDetails(page);
        }

        // SaveAction.Save keeps the result as a draft and requires Edit access.
        var savedReference = _contentRepository.Save(clone, SaveAction.Save, AccessLevel.Edit);
        var savedPage = _contentLoader.Get<PageData>(savedReference);
        return BuildPageDetails(savedPage);
    }

    /// <summary>
    /// Publishes the loaded version without changing any field. It rejects a stale token, a page
    /// that already is the published version, and a language version that was never published and
    /// must first go live in the CMS.
    /// </summary>
    public SeoPageDetails Publish(PageData page, SeoPublishRequest request)
    {
        ValidateRevisionToken(page, request.ExpectedRevisionToken);

        if (page.Status == VersionStatus.Published)
        {
            throw new ValidationException("Save your SEO changes as a draft before publishing.");
        }
        if (GetPublicationStatus(page) == "never_published")
        {
            throw new ValidationException("Publish this language version in the CMS before publishing it here.");
        }

        var clone = _contentRepository.Get<PageData>(page.ContentLink).CreateWritableClone();
        if (clone is null)
        {
            throw new InvalidOperationException("Unable to create writable clone for the selected page.");
        }

        // The save itself demands Publish access.
        var savedReference = _contentRepository.Save(clone, SaveAction.Publish, AccessLevel.Publish);
        var publishedPage = _contentLoader.Get<PageData>(savedReference);
        return BuildPageDetails(publishedPage);
    }

    /// <summary>
    /// Maps request keys case-insensitively. Blank or unknown keys give null, and SaveDraft then
    /// skips them.
    /// </summary>
    internal static SeoFieldType? ParseSeoFieldType(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
        {
            return null;
        }

        return key.ToLowerInvariant() switch
        {
            "title" => SeoFieldType.Title,
            "description" => SeoFieldType.Description,
            "keywords" => SeoFieldType.Keywords,
            _ => null
        };
    }

    /// <summary>
    /// Compares tokens with an exact ordinal match. A null or outdated expected token throws
    /// SeoRevisionConflictException, and its message names both tokens.
    /// </summary>
    internal void ValidateRevisionToken(PageData page, string expectedRevisionToken)
    {
        var currentToken = CreateRevisionToken(page);
        if (!string.Equals(currentToken, expectedRevisionToken, StringComparison.Ordinal))
        {
            throw new SeoRevisionConflictException(
                $"Revision mismatch. Expected '{expectedRevisionToken}', current '{currentToken}'.");
        }
    }

    /// <summary>
    /// The token has the form WorkID:saved-ticks:status, such as '17:&lt;ticks&gt;:CheckedOut', so
    /// any change to the version, its saved time or its status gives a different token. When the
    /// version record cannot be loaded, page.Changed is used for the time.
    /// </summary>
    internal string CreateRevisionToken(PageData page)
    {
        var version = _contentVersionRepository.Load(page.ContentLink);
        var saved = version?.Saved ?? page.Changed;
        return $"{page.ContentLink.WorkID}:{saved.Ticks}:{page.Status}";
    }

    /// <summary>
    /// Builds the CMS edit link on the UI base path, relative or absolute as the resolver returns
    /// it.
    /// </summary>
    internal string GetEditUrl(int contentId, string language)
        => SeoCmsUrlBuilder.BuildContentContextUrl(
            _uiPathResolver.CombineWithUIRelativeOrAbsolute(string.Empty),
            contentId,
            language);

    /// <summary>
    /// A published version previews in default mode. Other versions use edit mode so that the
    /// unpublished content renders. The result is empty when no URL resolves.
    /// </summary>
    internal string GetPreviewUrl(PageData page)
    {
        var mode = page.Status == VersionStatus.Published ? ContextMode.Default : ContextMode.Edit;
        return _urlResolver.GetUrl(page.ContentLink, page.Language.Name, new UrlResolverArguments { ContextMode = mode }) ?? string.Empty;
    }

    /// <summary>
    /// Returns one of four states: this page is the published version, a draft exists beside a
    /// published version, some version was published before but none is now, or no version was ever
    /// published.
    /// </summary>
    internal string GetPublicationStatus(PageData page)
    {
        if (page.Status == VersionStatus.Published)
        {
            return "published";
        }

        var pageReference = page.ContentLink.ToReferenceWithoutVersion();
        var language = page.Language.Name;
        if (_contentVersionRepository.LoadPublished(pageReference, language) != null)
        {
            return "draft_with_published_version";
        }

        return _contentVersionRepository.List(pageReference, language).Any(version =>
            version.Status == VersionStatus.PreviouslyPublished || version.Status == VersionStatus.Published)
            ? "previously_published"
            : "never_published";
    }

    /// <summary>
    /// Reverse puts the top ancestor first, assuming the loader returns ancestors nearest-first.
    /// The root page and any ancestor the current user cannot read are dropped. Each name is taken
    /// in the page's language when that version exists, otherwise the loaded name is used, and the
    /// page's own name ends the list.
    /// </summary>
    private List<string> GetBreadcrumb(PageData page)
    {
        var pageReferenceWithoutVersion = page.ContentLink.ToReferenceWithoutVersion();
        var ancestors = _contentLoader.GetAncestors(pageReferenceWithoutVersion)
            .OfType<PageData>()
            .Where(parent => parent.ContentLink.ID != ContentReference.RootPage.ID
                && HasAccess(parent, PrincipalInfo.CurrentPrincipal, AccessLevel.Read))
            .Reverse();
        return ancestors
            .Select(parent => _contentLoader.TryGet(parent.ContentLink.ToReferenceWithoutVersion(), page.Language, out PageData localized)
                ? localized.Name
                : parent.Name)
            .Append(page.Name)
            .ToList();
    }

    /// <summary>
    /// Prefers the properties returned by the registered 'GetContentProperties' tool. When that
    /// tool is missing, fails or returns nothing, the page's own properties are listed instead.
    /// </summary>
    private IReadOnlyList<SeoContentPropertyItem> GetContentProperties(PageData page)
    {
        var toolProperties = TryGetContentPropertiesFromTool(page);
        if (toolProperties.Count > 0)
        {
            return toolProperties;
        }

        return BuildFallbackContentProperties(page);
    }

    /// <summary>
    /// Any exception is turned into an empty list, so BuildPageDetails still completes and uses the
    /// fallback list.
    /// </summary>
    private static IReadOnlyList<SeoContentPropertyItem> TryGetContentPropertiesFromTool(PageData page)
    {
        try
        {
            var tool = McpToolScanner.ScanRegisteredTypes(false, null, ToolScope.Chat)
                .FirstOrDefault(x => string.Equals(x.Name, "GetContentProperties", StringComparison.OrdinalIgnoreCase));
            if (tool == null)
            {
                return Array.Empty<SeoContentPropertyItem>();
            }

            var payload = McpToolInvoker.Invoke(tool, new Dictionary<string, object>
            {
                ["contentid"] = page.ContentLink.ID.ToString(CultureInfo.InvariantCulture),
                ["includeContent"] = true,
                ["language"] = page.Language.Name
            });
            if (payload == null)
            {
                return Array.Empty<SeoContentPropertyItem>();
            }

            // The payload's runtime type is not known here, so it is serialized and parsed again
            // to read its 'properties' array generically.
            var json = JsonSerializer.Serialize(payload);
            using var doc = JsonDocument.Parse(json);

            if (!doc.RootElement.TryGetProperty("properties", out var propertiesElement) ||
                propertiesElement.ValueKind != JsonValueKind.Array)
            {
                return Array.Empty<SeoContentPropertyItem>();
            }

            var items = new List<SeoContentPropertyItem>();
            foreach (var item in propertiesElement.EnumerateArray())
            {
                // Entries with a missing or blank name are skipped, and a missing or null
                // displayName falls back to the name.
                var name = item.TryGetProperty("name", out var nameElement)
                    ? nameElement.GetString() ?? string.Empty
                    : string.Empty;

                if (string.IsNullOrWhiteSpace(name))
                {
                    continue;
                }

                var displayName = item.TryGetProperty("displayName", out var displayElement)
                    ? displayElement.GetString() ?? name
                    : name;

                var value = item.TryGetProperty("value", out var valueElement)
                    ? ConvertJsonValueToString(valueElement)
                    : string.Empty;

                items.Add(new SeoContentPropertyItem
                {
                    Name = name,
                    DisplayName = displayName,
                    Value = value
                });
            }

            return items;
        }
        catch
        {
            return Array.Empty<SeoContentPropertyItem>();
        }
    }

    /// <summary>
    /// Starts with the page Name and then lists every non-null property, using its name as the
    /// display name and its value's ToString, or an empty string for a null value.
    /// </summary>
    private static IReadOnlyList<SeoContentPropertyItem> BuildFallbackContentProperties(PageData page)
    {
        var items = new List<SeoContentPropertyItem>
        {
            new()
            {
                Name = "Name",
                DisplayName = "Name",
                Value = page.Name
            }
        };

        foreach (var property in page.Property)
        {
            if (property == null)
            {
                continue;
            }

            items.Add(new SeoContentPropertyItem
            {
                Name = property.Name,
                DisplayName = property.Name,
                Value = property.Value?.ToString() ?? string.Empty
            });
        }

        return items;
    }

    /// <summary>
    /// Strings are unquoted and booleans lower-cased. Numbers, arrays and objects keep their raw
    /// JSON text, and null or undefined becomes empty.
    /// </summary>
    private static string ConvertJsonValueToString(JsonElement valueElement)
    {
        return valueElement.ValueKind switch
        {
            JsonValueKind.Null or JsonValueKind.Undefined => string.Empty,
            JsonValueKind.String => valueElement.GetString() ?? string.Empty,
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            JsonValueKind.Number => valueElement.GetRawText(),
            JsonValueKind.Array or JsonValueKind.Object => valueElement.GetRawText(),
            _ => valueElement.ToString()
        };
    }
}

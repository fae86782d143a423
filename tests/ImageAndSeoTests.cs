using System.Net;
using System.Text.Json;
using EPiServer;
using EPiServer.Core;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Client;
using Talrinix.Optimizely.AIAssistant.Hub;
using Talrinix.Optimizely.AIAssistant.Services;
using static Talrinix.Optimizely.AIAssistant.Tests.HostFixture;

namespace Talrinix.Optimizely.AIAssistant.Tests;

[Collection("host")]
public class ImageAndSeoTests(HostFixture host)
{
    private const string Seo = "/api/aiassistant/seo-manager";
    private IContentLoader Loader => host.Factory.Services.GetRequiredService<IContentLoader>();
    /// <summary>
    /// Loaded again on every use, so each read gets the page as the loader holds it at that moment.
    /// </summary>
    private IContent About => Loader.GetChildren<IContent>(ContentReference.StartPage).First(c => c.Name == "About us");

    /// <summary>
    /// Builds a Suggest-style body for the About page's Teaser; prompt stays null unless given.
    /// </summary>
    private object Request(string text, string prompt = null) => new { text, prompt, lang = "en", contentId = About.ContentLink.ID.ToString(), propName = "Teaser" };

    [Fact]
    public async Task Init_generate_variations_and_fetch_save_an_analyzed_image()
    {
        var client = host.Client();
        var init = await PostJson(client, "/ImageApi/Init", new { correlationId = "c1", lang = "en", contentId = About.ContentLink.ID.ToString(), propName = "Teaser" });
        Assert.Equal(1792, init.GetProperty("width").GetInt32());

        var generated = await PostJson(client, "/ImageApi/Generate", Request("a red house"));
        var url = generated.GetProperty("assets")[0].GetProperty("url").GetString();
        Assert.StartsWith(host.AiServiceUrl, url);

        var variations = await PostJson(client, "/ImageApi/Variations", Request(url, "brighter"));
        Assert.Equal(2, variations.GetProperty("assets").GetArrayLength());
        // The same image named by a host that is neither the site nor the AI service is not fetched.
        var elsewhere = url.Replace("127.0.0.1", "localhost");
        Assert.Equal(HttpStatusCode.InternalServerError, (await client.PostAsJsonAsync("/ImageApi/Variations", Request(elsewhere))).StatusCode);
        Assert.Equal(HttpStatusCode.InternalServerError, (await client.PostAsJsonAsync("/ImageApi/Fetch", new { path = elsewhere, name = "Red house", contentId = About.ContentLink.ID.ToString(), language = "en" })).StatusCode);

        var response = await client.PostAsJsonAsync("/ImageApi/Fetch", new { path = url, name = "Red house. By a lake", contentId = About.ContentLink.ID.ToString(), language = "en" });
        var image = Loader.Get<ExampleHost.ImageFile>(new ContentReference(int.Parse(await response.Content.ReadAsStringAsync())));
        // The stored file keeps only the name before ". " and gets a .png extension: "Red house.
        // By a lake" becomes "Red house.png".
        Assert.Equal("Red house.png", image.Name);
        Assert.Equal("AI Assistant", Loader.Get<IContent>(image.ParentLink).Name);
        Assert.StartsWith("A 64x64 image, mostly", image.AltText);

        var html = await client.PostAsJsonAsync("/ImageApi/FetchImage", new { path = url, name = "Red \"house\" <b>. By a lake", contentId = About.ContentLink.ID.ToString(), propName = "MainBody", language = "en" });
        // In the returned HTML, the full name, including the part after ". ", is HTML-encoded into
        // the alt attribute: quotes become &quot; and angle brackets &lt; and &gt;.
        Assert.Contains("alt=\"Red &quot;house&quot; &lt;b&gt;. By a lake\"", await html.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Generate_with_an_empty_prompt_gets_the_error_answer()
    {
        var response = await host.Client().PostAsJsonAsync("/ImageApi/Generate", Request(""));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("prompt is empty", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Scan_runs_in_the_background_reports_progress_and_lists_findings()
    {
        var progress = new TaskCompletionSource<JsonElement>();
        // The in-process server has no socket, so the hub talks through the TestServer handler. It
        // uses long polling because WebSockets do not go through an HttpMessageHandler.
        var hub = new HubConnectionBuilder().WithUrl(new Uri(host.Factory.Server.BaseAddress, "talrinix-progresshub"), o =>
        {
            o.HttpMessageHandlerFactory = _ => host.Factory.Server.CreateHandler();
            o.Transports = Microsoft.AspNetCore.Http.Connections.HttpTransportType.LongPolling;
            // The hub connects as the same user as the client below that starts the scan.
            o.Headers["X-Test-User"] = "scanner";
            o.Headers["X-Test-Roles"] = "SeoManagers";
        }).Build();
        // Only a completed message settles the task; TrySetResult keeps a repeated completed
        // message from throwing.
        hub.On<JsonElement>("seoScanProgress", s => { if (s.GetProperty("status").GetString() == "completed") progress.TrySetResult(s); });
        // The hub is started before the scan is posted, so no progress message can be missed.
        await hub.StartAsync();

        var client = host.Client("scanner", "SeoManagers");
        var job = await PostJson(client, $"{Seo}/scans", new { requestId = Guid.NewGuid().ToString(), scope = new { language = "en" } });
        var jobId = job.GetProperty("jobId").GetString();
        // WaitAsync throws a TimeoutException if no completed message arrives within 20 seconds.
        var done = await progress.Task.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.Equal(jobId, done.GetProperty("jobId").GetString());

        var results = JsonDocument.Parse(await client.GetStringAsync($"{Seo}/scans/{jobId}/results")).RootElement.GetProperty("results");
        var solar = results.EnumerateArray().Single(r => r.GetProperty("name").GetString() == "Solar panels");
        Assert.Contains(solar.GetProperty("findings").EnumerateArray(), f => f.GetProperty("code").GetString() == "too_short" && f.GetProperty("field").GetString() == "title");

        var cancel = await PostJson(client, $"{Seo}/jobs/{jobId}/cancel", new { });
        // A job that has already completed can no longer be cancelled.
        Assert.False(cancel.GetProperty("cancelled").GetBoolean());
        // Another SeoManagers user is refused, so a job can be read only by its owner.
        Assert.Equal(HttpStatusCode.Forbidden, (await host.Client("other", "SeoManagers").GetAsync($"{Seo}/jobs/{jobId}")).StatusCode);
        await hub.DisposeAsync();

        // A cancel confirmed while the last page is reported keeps the job cancelled.
        var services = host.Factory.Services;
        // Runs the scanner outside the HTTP endpoint with the wrapping store, so the cancel below
        // lands at a chosen moment.
        var store = new CancelOnLastPage(services.GetRequiredService<ISeoScanJobStore>());
        var raced = store.CreateOrReuse("scanner", null, new SeoScanScope { Language = "en", RootContentId = ContentReference.StartPage.ID });
        var scanner = new SeoScanService(Loader, services.GetRequiredService<SeoContentService>(), store, services.GetRequiredService<IHubContext<ProgressHub>>());
        // No cancellation token is passed, so only the store's cancel can stop the job.
        await scanner.RunAsync(raced, default);
        Assert.True(store.Cancelled);
        // The job stays Cancelled even though every page was processed, so finishing does not
        // overwrite a cancel.
        Assert.Equal(SeoScanJobStatus.Cancelled, raced.Status);

        // A page type filter lists only pages of that type.
        var filtered = store.CreateOrReuse("scanner", null, new SeoScanScope { Language = "en", RootContentId = ContentReference.StartPage.ID, PageTypeId = 999 });
        await scanner.RunAsync(filtered, default);
        // Total counts the pages visited, while Results stays empty because no page passes the
        // type filter.
        Assert.True(filtered.Total > 0);
        Assert.Empty(filtered.Results);
    }

    /// <summary>
    /// Forwards every call to the real store, but GetSnapshot first tries to cancel the job. It
    /// does this once Processed reaches Total, which imitates a cancel confirmed while the last
    /// page is being reported.
    /// </summary>
    private sealed class CancelOnLastPage(ISeoScanJobStore inner) : ISeoScanJobStore
    {
        public bool Cancelled { get; private set; }
        public SeoScanJob CreateOrReuse(string owner, string requestId, SeoScanScope scope) => inner.CreateOrReuse(owner, requestId, scope);
        public bool TryGet(string jobId, out SeoScanJob job) => inner.TryGet(jobId, out job);
        public SeoScanResultPage GetResults(SeoScanJob job, int cursor, int limit) => inner.GetResults(job, cursor, limit);
        public bool TryCancel(SeoScanJob job) => inner.TryCancel(job);

        public SeoScanJobSnapshot GetSnapshot(SeoScanJob job)
        {
            // The Total > 0 check keeps a job that has not counted its pages yet (0 of 0) from
            // being cancelled.
            if (job.Total > 0 && job.Processed == job.Total && !Cancelled)
            {
                // Once Cancelled is true, no later job on this store is cancelled, which is why
                // the filtered run below completes. If TryCancel returns false, the next snapshot
                // tries again.
                Cancelled = TryCancel(job);
            }
            return inner.GetSnapshot(job);
        }
    }

    [Fact]
    public async Task Page_details_suggest_save_draft_publish_review_and_ignore()
    {
        var client = host.Client();
        var guid = About.ContentGuid;
        var page = JsonDocument.Parse(await client.GetStringAsync($"{Seo}/pages/{guid}?language=en")).RootElement;
        Assert.Contains(page.GetProperty("contentProperties").EnumerateArray(), p => p.GetProperty("displayName").GetString() == "Heading (tool)");
        // Each write below returns a new token. Sending an older one gives 409 Conflict, as the
        // stale publish shows.
        var token = page.GetProperty("revisionToken").GetString();

        var suggestion = await PostJson(client, $"{Seo}/pages/{guid}/suggest", new { field = "title", language = "en", expectedRevisionToken = token });
        var title = suggestion.GetProperty("suggestions").GetProperty("title").GetProperty("suggestedValue").GetString();
        Assert.Equal("About us", title);

        var draft = await PostJson(client, $"{Seo}/pages/{guid}/save-draft", new { language = "en", expectedRevisionToken = token, changes = new { title = "About the Example team of builders" } });
        // The page was already published, so saving a draft gives draft_with_published_version.
        Assert.Equal("draft_with_published_version", draft.GetProperty("publicationStatus").GetString());
        var stale = await client.PostAsJsonAsync($"{Seo}/pages/{guid}/publish", new { language = "en", expectedRevisionToken = token });
        Assert.Equal(HttpStatusCode.Conflict, stale.StatusCode);
        var published = await PostJson(client, $"{Seo}/pages/{guid}/publish", new { language = "en", expectedRevisionToken = draft.GetProperty("revisionToken").GetString() });
        Assert.Equal("published", published.GetProperty("publicationStatus").GetString());
        // The saved title lands in MetaTitle, the property the field mapping test maps to title.
        Assert.Equal("About the Example team of builders", ((ExampleHost.SitePage)Loader.Get<IContent>(About.ContentLink)).MetaTitle);

        // Review needs the token returned by publish, the latest revision.
        var reviewed = await (await client.PutAsJsonAsync($"{Seo}/pages/{guid}/review", new { language = "en", expectedRevisionToken = published.GetProperty("revisionToken").GetString() })).Content.ReadFromJsonAsync<JsonElement>();
        Assert.Equal("approved", reviewed.GetProperty("reviewState").GetString());

        var ignored = await (await client.PutAsJsonAsync($"{Seo}/pages/{guid}/ignored-fields/description", new { language = "en", reason = "later" })).Content.ReadFromJsonAsync<JsonElement>();
        // Ignoring the description field adds a finding with the code "ignored"; the DELETE below
        // sets ignored back to false.
        Assert.Contains(ignored.GetProperty("findings").EnumerateArray(), f => f.GetProperty("code").GetString() == "ignored");
        var restored = await (await client.DeleteAsync($"{Seo}/pages/{guid}/ignored-fields/description?language=en")).Content.ReadFromJsonAsync<JsonElement>();
        Assert.False(restored.GetProperty("fields").GetProperty("description").GetProperty("ignored").GetBoolean());
    }

    [Fact]
    public async Task Wcag_ignored_rules_round_trip()
    {
        var client = host.Client();
        var current = JsonDocument.Parse(await client.GetStringAsync($"{Seo}/wcag/ignored-rules")).RootElement;
        // The PUT carries the revision just read from the server.
        var body = new { rules = new[] { new { scope = "manual", ruleId = "color-contrast", label = "Checked by hand" } }, revision = current.GetProperty("revision").GetString() };
        Assert.True((await client.PutAsJsonAsync($"{Seo}/wcag/ignored-rules", body)).IsSuccessStatusCode);
        var saved = JsonDocument.Parse(await client.GetStringAsync($"{Seo}/wcag/ignored-rules")).RootElement;
        // Index 0 is checked, so the saved list is expected to start with the rule just sent.
        Assert.Equal("color-contrast", saved.GetProperty("rules")[0].GetProperty("ruleId").GetString());
    }

    [Fact]
    public async Task Site_filters_of_an_unknown_site_and_field_mapping()
    {
        var client = host.Client();
        // Guid.Empty names a site that does not exist, and the answer is 404 with a site_not_found
        // code.
        var missing = await client.GetAsync($"{Seo}/sites/{Guid.Empty}/filters");
        Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
        Assert.Contains("site_not_found", await missing.Content.ReadAsStringAsync());
        var mapping = JsonDocument.Parse(await client.GetStringAsync($"{Seo}/field-mapping?contentType=ExampleHost.SitePage")).RootElement;
        Assert.Equal("MetaTitle", mapping.GetProperty("fields").GetProperty("title").GetString());
        var fields = host.Factory.Services.GetRequiredService<ISeoFieldResolver>().Resolve(typeof(ExampleHost.SitePage));
        // A MetaDescription that holds only an empty paragraph with &nbsp; counts as empty. The
        // Teaser is used instead, with its tags stripped: "Plain <b>teaser</b>" gives "Plain
        // teaser".
        Assert.Equal("Plain teaser", fields.GetEffectiveValue(new ExampleHost.SitePage { MetaDescription = "<p>&nbsp;</p>", Teaser = "Plain <b>teaser</b>" }, SeoFieldType.Description));
    }

    [Fact]
    public async Task Statistics_and_admin_view_follow_the_access_policies()
    {
        var stats = JsonDocument.Parse(await host.Client("admin", "WebAdmins").GetStringAsync("/api/aiassistant/statistics")).RootElement;
        Assert.True(stats.GetProperty("stats").GetInt32() > 0);
        // The admin view lives under the protected root /EPiServer/, in the add-on's module
        // folder.
        const string view = "/EPiServer/talrinix.optimizely.aiassistant/admin/editortools";
        var page = await host.Client("seo", "SeoManagers").GetAsync(view);
        // The "&" in the page title is HTML-encoded as &amp;.
        Assert.Contains("AI Assistant - SEO &amp; accessibility", await page.Content.ReadAsStringAsync());
        // WebEditors without SeoManagers are refused the admin view.
        Assert.Equal(HttpStatusCode.Forbidden, (await host.Client("eve", "WebEditors").GetAsync(view)).StatusCode);
    }
}

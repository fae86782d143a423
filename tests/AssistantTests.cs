using EPiServer;
using EPiServer.Cms.TinyMce.Core;
using EPiServer.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using static Talrinix.Optimizely.AIAssistant.Tests.HostFixture;

namespace Talrinix.Optimizely.AIAssistant.Tests;

[Collection("host")]
public class AssistantTests(HostFixture host)
{
    /// <summary>
    /// Looked up again on each use, from the start page's children; First throws if no child is
    /// named "About us".
    /// </summary>
    private int AboutId => host.Factory.Services.GetRequiredService<IContentLoader>()
        .GetChildren<IContent>(ContentReference.StartPage).First(c => c.Name == "About us").ContentLink.ID;

    [Fact]
    public async Task Test_answers_through_the_host()
    {
        // This client carries no X-Test user headers, so the test endpoint is expected to answer a
        // request without a test user.
        Assert.Equal("Hello AI World TEST", await host.Factory.CreateClient().GetStringAsync("/Api/Test"));
    }

    [Fact]
    public async Task Suggest_runs_the_shortcut_and_sends_instructions_and_placeholders()
    {
        var client = host.Client();
        var shorten = await PostJson(client, "/Api/Suggest", new { text = "one two three four five six", lang = "en", contentId = AboutId.ToString(), propName = "Teaser", shortcut = "Shorten" });
        Assert.Equal("one two three", shorten.GetProperty("text").GetString());
        Assert.Contains("friendly, plain style", shorten.GetProperty("assistantInstructions").GetString());

        var summarize = await PostJson(client, "/Api/Suggest", new { text = "First idea. Second idea.", lang = "en", contentId = AboutId.ToString(), propName = "Teaser", shortcut = "Summarize" });
        Assert.Equal("First idea.", summarize.GetProperty("text").GetString());

        var placeholder = await PostJson(client, "/Api/Suggest", new { text = "Make ::Heading:: catchy", prompt = "#rewrite", lang = "en", contentId = AboutId.ToString(), propName = "Teaser" });
        Assert.Equal("rewrite: Make \"About the Example team\" catchy", placeholder.GetProperty("text").GetString());

        var solarId = host.Factory.Services.GetRequiredService<IContentLoader>().GetChildren<IContent>(ContentReference.StartPage).First(c => c.Name == "Solar panels").ContentLink.ID;
        // ::this:: expands to the current page's properties and ::id:: to those of the page with
        // that ID, each written as a Property/Value JSON object.
        var page = await PostJson(client, "/Api/Suggest", new { text = $"Summarize ::this:: and ::{solarId}::", prompt = "#rewrite", lang = "en", contentId = AboutId.ToString(), propName = "Teaser" });
        var sent = page.GetProperty("text").GetString();
        Assert.Contains("{\"Property\":\"Heading\",\"Value\":\"About the Example team\"}", sent);
        Assert.Contains("{\"Property\":\"Main body\",\"Value\":\"\\u003Cp\\u003EWe are a small team", sent);
        Assert.Contains("{\"Property\":\"Heading\",\"Value\":\"Solar panels for your roof\"}", sent);
    }

    [Fact]
    public async Task Translate_on_an_empty_field_uses_the_other_language_version()
    {
        var result = await PostJson(host.Client(), "/Api/Suggest", new { text = "", lang = "sv", contentId = AboutId.ToString(), propName = "Teaser", shortcut = "Translate" });
        Assert.Equal("[sv] We are a small team of builders and writers.", result.GetProperty("text").GetString());
    }

    [Fact]
    public async Task Shortcut_on_an_empty_field_gives_its_empty_message()
    {
        var result = await PostJson(host.Client(), "/Api/Suggest", new { text = "", lang = "en", contentId = AboutId.ToString(), propName = "Teaser", shortcut = "Shorten" });
        // An empty field with a shortcut gives an error property instead of a text.
        Assert.Equal("The input field is empty", result.GetProperty("error").GetString());
    }

    [Fact]
    public async Task Suggest_without_editor_role_is_refused()
    {
        // The raw response is read here, because a refused request need not carry a JSON body for
        // PostJson to parse.
        var response = await host.Client("mallory", "Visitors").PostAsJsonAsync("/Api/Suggest", new { text = "x", lang = "en" });
        Assert.Equal(System.Net.HttpStatusCode.Forbidden, response.StatusCode);
    }

    [Fact]
    public async Task Stats_counts_the_requests_the_service_received()
    {
        var client = host.Client();
        var before = await PostJson(client, "/Api/Stats", new { correlationId = "s1" });
        await PostJson(client, "/Api/Suggest", new { text = "a b", lang = "en", contentId = AboutId.ToString(), propName = "Teaser", shortcut = "Shorten" });
        var after = await PostJson(client, "/Api/Stats", new { correlationId = "s2" });
        // Exactly one more is expected because no other test of the collection runs in between.
        Assert.Equal(before.GetProperty("stats").GetInt32() + 1, after.GetProperty("stats").GetInt32());
        // The first answer may lack suggestions, which then counts as zero.
        Assert.True(after.GetProperty("suggestions").GetInt32() > (before.TryGetProperty("suggestions", out var s) ? s.GetInt32() : 0));
    }

    [Fact]
    public void TinyMce_default_settings_get_the_plugin_and_per_property_values()
    {
        // Reads the TinyMCE defaults as the host configured them; ForProperty later works on a
        // copy of these settings.
        var settings = host.Factory.Services.GetRequiredService<IOptions<TinyMceConfiguration>>().Value.Default();
        var plugin = Assert.Single(settings.ExternalPlugins, p => p.Name == "aiassistant");
        Assert.EndsWith("/ClientResources/tiny/plugin-tinymce.js", plugin.Path);
        var about = host.Factory.Services.GetRequiredService<IContentLoader>().Get<IContent>(new ContentReference(AboutId));
        // ForProperty hands the property name only to the plugin callbacks, so propname equal to
        // "MainBody" shows a callback ran for this property.
        var values = settings.ForProperty(about, "MainBody");
        Assert.Equal("MainBody", values["propname"]);
        Assert.Contains("Shorten", (string)values["shortcuts"]);
    }

    [Fact]
    public async Task String_property_editor_is_the_assistant_widget_with_a_served_icon()
    {
        var about = host.Factory.Services.GetRequiredService<IContentLoader>().Get<IContent>(new ContentReference(AboutId));
        // CreateMetadata runs outside any request, so the editor role is given through
        // PrincipalInfo.CurrentPrincipal instead of the test headers.
        EPiServer.Security.PrincipalInfo.CurrentPrincipal = new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Role, "WebEditors")], "test"));
        var metadata = host.Factory.Services.GetRequiredService<EPiServer.Shell.ObjectEditing.MetadataHandlerRegistry>().CreateMetadata(about, "Teaser");
        Assert.Equal("aiassistant/editors/AiValidationTextarea", metadata.ClientEditingClass);
        // Fetching the icon through the host checks that the path written into the editor
        // configuration is actually served.
        var icon = await host.Client().GetAsync((string)metadata.EditorConfiguration["pluginiconpath"]);
        Assert.Equal("image/x-icon", icon.EnsureSuccessStatusCode().Content.Headers.ContentType?.MediaType);
    }

    [Fact]
    public void Quick_navigator_links_to_the_seo_manager_only_for_its_users()
    {
        // The accessor and the provider come from the same scope, and HttpContext is set by hand
        // because no request is running.
        using var scope = host.Factory.Services.CreateScope();
        var accessor = scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>();
        var provider = scope.ServiceProvider.GetRequiredService<EPiServer.Web.IQuickNavigatorItemProvider>();
        ClaimsPrincipal User(string role) => new(new ClaimsIdentity([new Claim(ClaimTypes.Name, "u"), new Claim(ClaimTypes.Role, role)], "test"));

        accessor.HttpContext = new DefaultHttpContext { User = User("SeoManagers") };
        // A SeoManagers user gets exactly one item, and Single fails otherwise.
        Assert.EndsWith("/talrinix.optimizely.aiassistant/admin/editortools", provider.GetMenuItems(ContentReference.StartPage).Values.Single().Url);
        accessor.HttpContext = new DefaultHttpContext { User = User("Visitors") };
        Assert.Empty(provider.GetMenuItems(ContentReference.StartPage));
    }
}

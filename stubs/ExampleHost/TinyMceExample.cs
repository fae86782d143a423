/*
 * STAND-IN for the CMS edit view of a rich-text property: /example-tinymce?id=14 opens the page's
 * MainBody in TinyMCE (npm package tinymce, served from this project's node_modules) with the settings
 * and external plugins that the add-on's AddAIAssistantToTinyMCE produced for that property and user.
 */
using System.Net;
using System.Text.Json;
using EPiServer;
using EPiServer.Cms.TinyMce.Core;
using EPiServer.Core;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;

namespace ExampleHost;

public static class TinyMceExample
{
    public static void MapTinyMceExample(this WebApplication app)
    {
        var tinymce = Path.Combine(app.Environment.ContentRootPath, "node_modules", "tinymce");
        if (Directory.Exists(tinymce))
        {
            app.UseStaticFiles(new StaticFileOptions { RequestPath = "/tinymce", FileProvider = new PhysicalFileProvider(tinymce) });
        }
        app.MapGet("/example-tinymce", (int? id, IContentLoader loader, IOptions<TinyMceConfiguration> configuration) =>
        {
            var page = loader.Get<SitePage>(new ContentReference(id ?? 14));
            var settings = configuration.Value.Default();
            var init = new Dictionary<string, object>(settings.ForProperty(page, nameof(SitePage.MainBody)))
            {
                ["selector"] = "#editor",
                ["license_key"] = "gpl",
                ["menubar"] = false,
                ["toolbar"] = "undo redo | bold italic | aiassistant",
                ["external_plugins"] = settings.ExternalPlugins.ToDictionary(p => p.Name, p => p.Path)
            };
            var html = $"""
                <!DOCTYPE html><html lang="en"><head><meta charset="utf-8"><title>{WebUtility.HtmlEncode(page.Name)}: Main body</title>
                <script src="/tinymce/tinymce.min.js"></script></head>
                <body><h1>{WebUtility.HtmlEncode(page.Name)}: Main body</h1>
                <textarea id="editor">{WebUtility.HtmlEncode(page.MainBody?.ToString())}</textarea>
                <script>tinymce.init({JsonSerializer.Serialize(init)});</script></body></html>
                """;
            return Results.Content(html, "text/html");
        }).RequireAuthorization();
    }
}

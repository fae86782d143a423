/*
 * STAND-IN for the remote AI service that the add-on calls at Talrinix:AIAssistant:ApiUrl. It is
 * not an AI: it answers the same routes with results computed from each request (text tasks done
 * on the given text, PNG images drawn from the prompt, statistics counted from what it received).
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Talrinix.AiServiceStandIn;

public static class AiServiceApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
        {
            builder.WebHost.UseUrls("http://127.0.0.1:5099");
        }
        var app = builder.Build();
        var counts = new ConcurrentDictionary<string, int>();
        var images = new ConcurrentDictionary<string, byte[]>();

        async Task<JsonObject> Read(HttpRequest request, string route)
        {
            counts.AddOrUpdate(route, 1, (_, n) => n + 1);
            return (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();
        }
        string Store(HttpRequest request, byte[] png)
        {
            var id = Guid.NewGuid().ToString("N");
            images[id] = png;
            return $"{request.Scheme}://{request.Host}/images/{id}.png";
        }

        app.MapPost("/api/AiSuggestion", async (HttpRequest request) =>
        {
            var body = await Read(request, "suggestions");
            var text = (string)body["text"] ?? "";
            var prompt = (string)body["prompt"];
            return Results.Json(new
            {
                correlationId = Guid.TryParse((string)body["correlationId"], out var id) ? id : Guid.NewGuid(),
                text = TextTasks.Answer(text, prompt, (string)body["lang"]),
                prompt = string.IsNullOrWhiteSpace(prompt) ? text : prompt,
                shortcut = (string)body["shortcut"],
                assistantInstructions = (string)body["assistantInstructions"]
            });
        });

        app.MapPost("/api/AiStats", async (HttpRequest request) =>
        {
            await Read(request, "stats");
            return Results.Json(counts.OrderBy(p => p.Key).ToDictionary(p => p.Key, p => p.Value));
        });

        app.MapPost("/api/AiImageInit", async (HttpRequest request) =>
        {
            var body = await Read(request, "imageInits");
            var size = Png.ParseSize((string)body["imageSize"]);
            return Results.Json(new { correlationId = (string)body["correlationId"], model = (string)body["model"], width = size.Width, height = size.Height, styles = new[] { "vivid", "natural" } });
        });

        app.MapPost("/api/AiImageGeneration", async (HttpRequest request) =>
        {
            var body = await Read(request, "imageGenerations");
            var prompt = (string)body["text"];
            if (string.IsNullOrWhiteSpace(prompt))
            {
                return Results.BadRequest(new { error = "The prompt is empty." });
            }
            var size = Png.ParseSize((string)body["imageSize"]);
            var png = Png.FromPrompt(prompt, size.Width / 16, size.Height / 16);
            return Results.Json(new[] { new { url = Store(request, png), revised_prompt = $"{prompt} ({(string)body["imageStyle"] ?? "vivid"})" } });
        });

        app.MapPost("/api/AiImageVariations", async (HttpRequest request) =>
        {
            var body = await Read(request, "imageVariations");
            var source = Convert.FromBase64String((string)body["base64Image"] ?? "");
            var (width, height, pixels) = Png.Decode(source);
            if ((string)body["action"] == "analyze")
            {
                // One text per requested property, computed from the image itself.
                var (r, g, b) = Png.Average(pixels);
                var description = $"A {width}x{height} image, mostly {Png.ColorName(r, g, b)} (rgb {r},{g},{b})";
                var names = body["json"]?.AsArray().Select(n => (string)n) ?? [];
                return Results.Json(names.ToDictionary(n => n, n => n.Contains("Alt", StringComparison.OrdinalIgnoreCase) ? description : $"{description}, named {(string)body["text"]}"));
            }
            var prompt = (string)body["prompt"];
            var variations = Enumerable.Range(1, 2).Select(i => new
            {
                url = Store(request, Png.Encode(width, height, Png.Vary(pixels, i, prompt))),
                revised_prompt = $"Variation {i} of {width}x{height} image{(string.IsNullOrEmpty(prompt) ? "" : ": " + prompt)}"
            }).ToArray();
            return Results.Json(variations);
        });

        app.MapGet("/images/{id}.png", (string id) =>
            images.TryGetValue(id, out var png) ? Results.File(png, "image/png") : Results.NotFound());

        return app;
    }
}

/// <summary>The text tasks, chosen by the "#[TAG]: " that the add-on's shortcuts put first.</summary>
public static class TextTasks
{
    public static string Answer(string text, string prompt, string language)
    {
        var match = Regex.Match(text, @"^#\[(?<tag>[A-Z_]+)\]:?\s*(?<body>.*)$", RegexOptions.Singleline);
        // The task tag may also come in the prompt, with the text as the material to work on.
        var promptTag = Regex.Match(prompt ?? "", @"^#\[(?<tag>[A-Z_]+)\]");
        var tag = match.Success ? match.Groups["tag"].Value : promptTag.Success ? promptTag.Groups["tag"].Value : "";
        var body = match.Success ? match.Groups["body"].Value : text.TrimStart('#');
        var words = body.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        var sentences = Regex.Split(body.Trim(), @"(?<=[.!?])\s+").Where(s => s.Length > 0).ToArray();
        return tag switch
        {
            "SHORTEN" => string.Join(" ", words.Take(Math.Max(1, words.Length / 2))),
            "SUMMARIZE" or "SUMMARIZESHORT" or "SALESSUM" => sentences.FirstOrDefault() ?? "",
            "TRANSLATE" => $"[{language}] {Regex.Replace(body, @"^to [^:]+:\s*", "")}",
            "SPELLCHECK" => Regex.Replace(Regex.Replace(body, @"\s+", " "), @"(^|[.!?]\s)([a-z])", m => m.Groups[1].Value + m.Groups[2].Value.ToUpperInvariant()),
            "ELABORATE" or "SUGGEST" => body + " " + string.Join(" ", sentences.Reverse()),
            _ when tag.StartsWith("SEO_") => SeoAnswer(tag, body, prompt),
            _ when tag.Length > 0 => $"{tag.ToLowerInvariant()}: {body}",
            _ when Regex.IsMatch(body, "^translate from [^\"]*\"") => $"[{language}] {Regex.Match(body, "\"(.*)\"", RegexOptions.Singleline).Groups[1].Value}",
            _ => string.IsNullOrWhiteSpace(prompt) ? body : $"{prompt.TrimStart('#')}: {body}"
        };
    }

    private static string SeoAnswer(string tag, string pageText, string prompt)
    {
        pageText = Regex.Replace(pageText, "<[^>]+>", " ");
        var words = Regex.Matches(pageText, @"\p{L}{4,}").Select(m => m.Value.ToLowerInvariant()).ToList();
        var lines = pageText.Split('\n').Select(l => l.Contains(": ") ? l[(l.IndexOf(": ") + 2)..] : l).Where(l => l.Length > 0).ToList();
        return tag switch
        {
            "SEO_TITLE" => lines.FirstOrDefault() ?? "",
            "SEO_KEYWORDS" => string.Join(", ", words.GroupBy(w => w).OrderByDescending(g => g.Count()).ThenBy(g => g.Key).Take(5).Select(g => g.Key)),
            _ => Regex.Replace(string.Join(" ", lines.Skip(1)), @"\s+", " ").Trim()
        };
    }
}

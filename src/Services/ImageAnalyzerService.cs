/*
 * Fills text properties of a stored image from the AI service. It collects the image's writable
 * public string properties that carry AIUseToAnalyzeContentAttribute. It sends the image bytes as
 * base64, with those property names, in an analyze request. Non-blank texts from the returned
 * name-to-text map are written into a writable clone, which is then published. The HTTP call
 * blocks the calling thread, and every failure is logged, not thrown.
 */
using System.Reflection;
using System.Text;
using System.Text.Json;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Logging;
using EPiServer.Security;
using Talrinix.Optimizely.AIAssistant.Models;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Sends a new image to the AI service and fills the image's string properties marked with
/// AIUseToAnalyzeContentAttribute (such as alt text and description) from its answer.
/// </summary>
public class ImageAnalyzerService(IContentRepository contentRepository, RequestMapper requestMapper, Microsoft.Extensions.Configuration.IConfiguration configuration)
{
    private readonly ILogger logger = LogManager.GetLogger(typeof(ImageAnalyzerService));

    public void AnalyzeImageAndUpdateProperties(ImageData image)
    {
        // GetOriginalType gives the content's model type instead of a runtime proxy type, so the
        // attributes declared on the model are found.
        var properties = image.GetOriginalType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetCustomAttribute<AIUseToAnalyzeContentAttribute>() != null)
            .ToList();
        // Nothing is sent when the type has no marked property or the image has no binary data.
        if (properties.Count == 0 || image.BinaryData == null)
        {
            return;
        }

        try
        {
            using var stream = image.BinaryData.OpenRead();
            using var memory = new MemoryStream();
            // The whole file is copied into memory to build the base64 string, so memory use grows
            // with image size.
            stream.CopyTo(memory);
            var request = requestMapper.CreateAiImageVariationRequest(Guid.NewGuid().ToString(), image.Name,
                "Describe this image for each of the listed properties.", "image-analyzer", image.Language?.Name,
                action: "analyze", base64Image: Convert.ToBase64String(memory.ToArray()),
                json: properties.Select(p => p.Name).ToArray(), isAuto: true, source: "CreatedContent");

            // Same ApiUrl fallback rule as AIAssistantService, but with a client that exists only
            // for this call.
            var apiUrl = configuration["Talrinix:AIAssistant:ApiUrl"];
            using var client = new HttpClient { BaseAddress = new Uri(string.IsNullOrEmpty(apiUrl) ? HelperService.DefaultApiUrl : apiUrl) };
            // Blocks on the async calls with GetAwaiter().GetResult() because this method is
            // synchronous.
            var response = client.PostAsync("api/AiImageVariations",
                new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
            var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                logger.Error("AIAssistant: image analysis failed " + body);
                return;
            }

            // The answer holds one text per property name.
            var values = JsonSerializer.Deserialize<Dictionary<string, string>>(body) ?? new();
            // The stored image is read-only, so changes go into a writable clone; for example an
            // answer {"AltText":"A red bike","Description":""} sets only AltText, since blank
            // texts and names missing from the answer leave a property unchanged.
            var clone = (ImageData)image.CreateWritableClone();
            foreach (var property in properties)
            {
                if (values.TryGetValue(property.Name, out var value) && !string.IsNullOrWhiteSpace(value))
                {
                    property.SetValue(clone, value);
                }
            }
            // The clone is published even when no property received a value.
            contentRepository.Save(clone, SaveAction.Publish, AccessLevel.NoAccess);
        }
        catch (Exception ex)
        {
            // Any failure, including a body that is not a JSON object of strings, is logged and
            // swallowed, so the caller carries on.
            logger.Error("AIAssistant: image analysis failed " + ex.Message, ex);
        }
    }
}

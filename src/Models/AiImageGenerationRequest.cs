/*
 * Request bodies for the AI service's image calls, with fixed camelCase JSON names from
 * JsonPropertyName. The variation request extends the generation request with an image, a prompt,
 * an action and a free-form json payload.
 */
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

public class AiImageGenerationRequest : AiBaseRequest
{
    [JsonPropertyName("text")]
    public string Text { get; set; }
    [JsonPropertyName("clientKeyImage")]
    public string ClientKeyImage { get; set; }
    [JsonPropertyName("serviceUrlImage")]
    public string ServiceUrlImage { get; set; }
    [JsonPropertyName("visionModel")]
    public string VisionModel { get; set; }
    [JsonPropertyName("source")]
    public string Source { get; set; }
    [JsonPropertyName("imageSize")]
    public string ImageSize { get; set; }
    [JsonPropertyName("imageStyle")]
    public string ImageStyle { get; set; }
    [JsonPropertyName("customJson")]
    public string CustomJson { get; set; }
}

public class AiImageVariationRequest : AiImageGenerationRequest
{
    [JsonPropertyName("base64Image")]
    public string Base64Image { get; set; }
    [JsonPropertyName("prompt")]
    public string Prompt { get; set; }
    [JsonPropertyName("action")]
    public string Action { get; set; }
    /// <summary>
    /// Typed as object, so the value is serialized by its runtime type; ImageAnalyzerService puts
    /// the marked property names here as a string array.
    /// </summary>
    [JsonPropertyName("json")]
    public object JSON { get; set; }
}

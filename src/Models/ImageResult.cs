using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// Represents a class for handling image results, including the image URL, base64-encoded data, and revised prompt.
/// </summary>
public sealed class ImageResult
{
    /// <summary>
    /// Backing field so the setter can ignore null. A JSON null therefore never clears a prompt
    /// that was already set.
    /// </summary>
    private string _revisedPrompt;

    /// <summary>
    ///  Gets or sets the URL of the image.
    /// </summary>
    [JsonInclude, JsonPropertyName("url")]
    public string Url { get; set; }
    /// <summary>
    ///  Gets or sets the base64-encoded data of the image.
    /// </summary>
    [JsonInclude, JsonPropertyName("b64_json")]
    public string B64_Json { get; set; }
    /// <summary>
    /// Gets or sets the revised prompt for the image.
    /// </summary>
    [JsonInclude, JsonPropertyName("revised_prompt")]
    public string RevisedPrompt
    {
        get => _revisedPrompt;
        set
        {
            if (value != null)
            {
                _revisedPrompt = value;
            }
        }
    }

    /// <summary>
    /// A null result converts to a null string rather than throwing.
    /// </summary>
    public static implicit operator string(ImageResult result)
    {
        return result?.ToString();
    }

    public override string ToString()
    {
        // Url takes precedence over B64_Json, and whitespace-only values count as missing. Returns
        // null when both are missing.
        return string.IsNullOrWhiteSpace(Url) ? string.IsNullOrWhiteSpace(B64_Json) ? null : B64_Json : Url;
    }
}

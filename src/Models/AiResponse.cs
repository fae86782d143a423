using System;
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// Represents a base response object that contains common properties for AI responses.
/// </summary>
public abstract class AiBaseResponse
{
    /// <summary>
    /// Gets or sets the correlation ID associated with the response.
    /// </summary>
    [JsonPropertyName("correlationId")]
    public Guid CorrelationId { get; set; }

    /// <summary>
    /// Gets or sets the version of the plugin.
    /// </summary>
    [JsonPropertyName("pluginVersion")]
    public string PluginVersion { get; set; }

    /// <summary>
    /// The JSON names are matched case-sensitively by default, so a differently cased field from
    /// the service stays null. CorrelationId is a Guid here, unlike the string on requests, so a
    /// response with a non-GUID correlationId fails to deserialize.
    /// </summary>
    [JsonPropertyName("licenseHtml")]
    public string LicenseHtml { get; set; }
    [JsonPropertyName("limitations")]
    public string Limitations { get; set; }
}

/// <summary>
/// Represents an AI suggestion response containing various properties.
/// </summary>
public class AiSuggestionResponse : AiBaseResponse
{
    /// <summary>
    /// Gets or sets the suggested text.
    /// </summary>
    [JsonPropertyName("text")]
    public string Text { get; set; }

    /// <summary>
    /// Gets or sets the prompt for the suggestion.
    /// </summary>
    [JsonPropertyName("prompt")]
    public string Prompt { get; set; }

    /// <summary>
    /// Gets or sets the shortcut for the suggestion.
    /// </summary>
    [JsonPropertyName("shortcut")]
    public string Shortcut { get; set; }

    /// <summary>
    /// Gets or sets the use status of the suggestion.
    /// </summary>
    [JsonPropertyName("useStatus")]
    public string UseStatus { get; set; }

    /// <summary>
    /// Gets or sets the AI status of the suggestion.
    /// </summary>
    [JsonPropertyName("aiStatus")]
    public string AiStatus { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to open the result.
    /// </summary>
    [JsonPropertyName("openResult")]
    public bool OpenResult { get; set; }

    /// <summary>
    /// Gets or sets the use button of the suggestion.
    /// </summary>
    [JsonPropertyName("aiUseButton")]
    public string UseButton { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether to generate an image.
    /// </summary>
    [JsonPropertyName("generateImage")]
    public bool GenerateImage { get; set; }
    
    /// <summary>
    /// Gets or sets a value indicating whether to reset the chat.
    /// </summary>
    [JsonPropertyName("reset")]
    public bool Reset { get; set; }
}

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// The JsonPropertyName values form the wire contract with the service. C# property names can
/// change, but the JSON names cannot without breaking requests.
/// </summary>
public abstract class AiBaseRequest
{
    [JsonPropertyName("correlationId")]
    public string CorrelationId { get; set; }
    [JsonPropertyName("pluginVersion")]
    public string PluginVersion { get; set; }
    [JsonPropertyName("referringUrl")]
    public string ReferringUrl { get; set; }
    [JsonPropertyName("lang")]
    public string Language { get; set; }
    [JsonPropertyName("ui")]
    public string UI { get; set; }
    [JsonPropertyName("isHtml")]
    public bool IsHtml { get; set; }
    [JsonPropertyName("username")]
    public string UserName { get; set; }
    [JsonPropertyName("sites")]
    public IEnumerable<SiteModel> Sites { get; set; }
    [JsonPropertyName("assistantInstructions")]
    public string AssistantInstructions { get; set; }
    /// <summary>
    /// An int that is not set serializes as 0, so it is never omitted.
    /// </summary>
    [JsonPropertyName("maxTokens")]
    public int MaxTokens { get; set; }
    [JsonPropertyName("model")]
    public string Model { get; set; }

    // client api key is going to be sent from client to AI config system to identify the request
    [JsonPropertyName("clientkey")]
    public string Clientkey { get; set; }

    [JsonPropertyName("serviceUrl")]
    public string ServiceUrl { get; set; }

    [JsonPropertyName("provider")]
    public string ProviderName { get; set; }
    [JsonPropertyName("isAuto")]
    public bool IsAuto { get; set; }
    
    /// <summary>
    /// allow ai assistant to cycle through multiple generations of the same prompt
    /// </summary>
    [JsonPropertyName("counter")]
    public int Counter { get; set; }
}

/*
 * Body of a text suggestion call: the editor's text, prompt and shortcut name, under fixed JSON
 * names, added to the base request.
 */
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

public class AiSuggestionRequest : AiBaseRequest, IAIRequest
{
    [JsonPropertyName("text")]
    public string Text { get; set; }
    [JsonPropertyName("prompt")]
    public string Prompt { get; set; }
    [JsonPropertyName("shortcut")]
    public string Shortcut { get; set; }
}

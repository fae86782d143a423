/*
 * A site's name and URL, serialized under the lowercase JSON names name and url.
 */
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

public class SiteModel
{
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("url")]
    public string Url { get; set; }
}

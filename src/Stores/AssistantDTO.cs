/*
 * Assistant record that AssistantStore serializes to JSON, with each property written under its
 * camelCase key. The store matches Name when saving, fetching or deleting.
 */
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Stores;

public class AssistantDTO
{
    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("shortDescription")]
    public string ShortDescription { get; set; }

    [JsonPropertyName("instructions")]
    public string Instructions { get; set; }

    [JsonPropertyName("type")]
    public string Type { get; set; }

    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("sortOrder")]
    public int SortOrder { get; set; }
}

/*
 * Instruction record that InstructionStore keeps as JSON. Id is recomputed from Name on each save.
 * Type and Area are written as enum names rather than numbers, and they keep the defaults
 * Organization and All when the JSON lacks them.
 */
using Talrinix.Optimizely.AIAssistant.Enums;
using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Stores;

public class InstructionsDTO
{
    [JsonPropertyName("id")]
    public string Id { get; set; }

    [JsonPropertyName("name")]
    public string Name { get; set; }

    [JsonPropertyName("shortDescription")]
    public string ShortDescription { get; set; }

    [JsonPropertyName("instruction")]
    public string Instruction { get; set; }

    [JsonPropertyName("username")]
    public string Username { get; set; }

    [JsonPropertyName("statistics")]
    public int Statistics { get; set; }

    [JsonPropertyName("type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public InstructionType Type { get; set; } = InstructionType.Organization;

    [JsonPropertyName("area")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public InstructionArea Area { get; set; } = InstructionArea.All;
}

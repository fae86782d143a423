using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>A tool as described to the AI service: its name, purpose and parameter types.</summary>
public class Tool
{
    [JsonPropertyName("name")]
    public string Name { get; set; }
    [JsonPropertyName("description")]
    public string Description { get; set; }
    [JsonPropertyName("packageId")]
    public string PackageId { get; set; }
    [JsonPropertyName("parameters")]
    public Dictionary<string, string> Parameters { get; set; }
    [JsonPropertyName("required")]
    public List<string> Required { get; set; }
}

/// <summary>An optional group of tools that share a package id.</summary>
public class ToolPackDescriptor
{
    public string PackageId { get; set; }
    public ToolScope Scope { get; set; }
    public int ToolCount { get; set; }
    public string Instructions { get; set; }
}

using System.Text.Json.Serialization;

namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// Represents a request model for fetching statistics for suggestion requests.
/// </summary>
public class StatsSuggestionRequest
{
    /// <summary>
    /// Gets or sets the correlation ID for the request.
    /// </summary>
    [JsonPropertyName("correlationId")]
    public string CorrelationId { get; set; }
}

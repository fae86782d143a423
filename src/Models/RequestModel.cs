namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// The editor's request to the assistant, as the client posts it.
/// </summary>
public class RequestModel
{
    public string CorrelationId { get; set; }
    public string Text { get; set; }
    public string Lang { get; set; }
    public string ContentId { get; set; }
    public string PropName { get; set; }
    public string Shortcut { get; set; }
    public bool IsHtml { get; set; }
    public string Prompt { get; set; }
    public string UI { get; set; }
}

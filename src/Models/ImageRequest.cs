namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// A generated image that the editor chose, to be saved as media under ContentId.
/// </summary>
public class ImageRequest
{
    public string ContentId { get; set; }
    public string Path { get; set; }
    public string Name { get; set; }
    public string PropName { get; set; }
    public string Language { get; set; }
}

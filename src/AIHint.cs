/*
 * Constant UI hint names; the Input and Textarea values select the AI editor descriptors.
 */
namespace Talrinix.Optimizely.AIAssistant;

public class AIHint
{
    public const string Input = "ai-input";
    public const string Image = "ai-image";
    public const string Textarea = "ai-textarea";
    public const string XhtmlString = "ai-xhtmlstring";
}

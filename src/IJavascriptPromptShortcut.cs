/*
 * Contract exposing a JavaScript string and a flag for opening its result.
 */
namespace Talrinix.Optimizely.AIAssistant
{
    public interface IJavascriptPromptShortcut
    {
        string Javascript { get; }
        bool OpenResult { get; }
    }

}

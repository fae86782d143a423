/*
 * Exception thrown by the tone shortcuts when they are given no text to rewrite.
 */
namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class NoInputException : Exception
{
    /// <summary>
    /// The message goes unchanged to Exception.Message.
    /// </summary>
    public NoInputException(string message) : base(message)
    {
    }
}

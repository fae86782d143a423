using System.Globalization;
using EPiServer;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Root menu shortcut that asks for spelling and grammar correction.
/// </summary>
public class CheckSpellingPromptShortcut : IPromptShortcut
{
    /// <summary>
    /// Stored but not read by GeneratePrompt.
    /// </summary>
    private readonly IContentLoader contentLoader;

    public CheckSpellingPromptShortcut(IContentLoader contentLoader)
    {
        this.contentLoader = contentLoader;
    }

    public static string GetName => "Fix spelling & grammar"; // Static property to return the name of the prompt shortcut.
    /// <summary>
    /// Sorts after entries with lower values such as -200 and -40.
    /// </summary>
    public int SortOrder => -20;
    public string Name => GetName; // Instance property to return the name of the prompt shortcut.
    public string? ParentName => null; // The name of the parent shortcut for submenus; return null for root menu.
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, string? currentProperty,
        bool isRichTextEditor)
    {
        // Null or empty input cannot be processed, so the user gets a message fitting the editor
        // type.
        if (string.IsNullOrEmpty(textContent))
        {
            // The message is written to shared singleton state before the throw, so concurrent
            // requests can overwrite each other's text.
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            // Callers are expected to catch NoInputException and show its message.
            throw new NoInputException(EmptyMessage);
        }
        // The "#[SPELLCHECK]:" tag selects the task; the text follows it unchanged.
        return "#[SPELLCHECK]: " + textContent; // Construct the prompt.
    }
}

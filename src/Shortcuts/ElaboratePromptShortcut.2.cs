using System.Globalization;
using EPiServer;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Root menu shortcut asking for expanded text; it also implements IResultOption.
/// </summary>
public class ElaboratePromptShortcut : IPromptShortcut, IResultOption
{
    /// <summary>
    /// Stored but not used when building the prompt.
    /// </summary>
    private readonly IContentLoader contentLoader;

    public ElaboratePromptShortcut(IContentLoader contentLoader)
    {
        this.contentLoader = contentLoader;
    }

    public static string GetName => "Elaborate";
    /// <summary>
    /// -105 sorts this before Change Tone at -40.
    /// </summary>
    public int SortOrder => -105;
    public string Name => GetName;
    public string? ParentName => null;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // Empty input throws instead of sending an empty prompt.
        if (string.IsNullOrEmpty(textContent))
        {
            // Rich-text users are told to highlight text; other inputs are reported as empty.
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            throw new NoInputException(EmptyMessage);
        }

        // Example: "Our plan" becomes "#[ELABORATE]: Our plan".
        return "#[ELABORATE]: " + textContent;
    }
}

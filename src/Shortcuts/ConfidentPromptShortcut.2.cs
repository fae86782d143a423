using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Tone option listed under Change Tone.
/// </summary>
public class ConfidentPromptShortcut : IPromptShortcut
{
    public static string GetName => "💪 Confident";
    public int SortOrder => -130;
    public string Name => GetName;
    /// <summary>
    /// Must equal the parent's GetName or the entry will not nest under it.
    /// </summary>
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // Whitespace-only text passes this check and is sent on.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            throw new NoInputException(EmptyMessage);
        }
        // Example: "hello" becomes "#[CONFIDENT]: hello".
        return "#[CONFIDENT]: " + textContent;
    }
}

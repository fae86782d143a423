using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Tone option under Change Tone.
/// </summary>
public class HumorPromptShortcut : IPromptShortcut
{
    public static string GetName => "😂 Humorous";
    /// <summary>
    /// -50 places this last among the listed tone options.
    /// </summary>
    public int SortOrder => -50;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Empty input throws and sets EmptyMessage for the caller to show.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            throw new NoInputException(EmptyMessage);
        }
        // Adds the HUMOR task tag in front of the raw text.
        return "#[HUMOR]: " + textContent;
    }
}

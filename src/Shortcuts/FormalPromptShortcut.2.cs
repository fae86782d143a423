using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Tone option under Change Tone.
/// </summary>
public class FormalPromptShortcut : IPromptShortcut
{
    public static string GetName => "🤵 Formal";
    /// <summary>
    /// -100 sorts this ahead of siblings with higher values, such as Humorous at -50.
    /// </summary>
    public int SortOrder => -100;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Null or empty input throws NoInputException carrying a message fitting the editor type.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            throw new NoInputException(EmptyMessage);
        }

        // Adds the FORMAL task tag in front of the raw text.
        return "#[FORMAL]: " + textContent;
    }
}

using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Tone option under Change Tone.
/// </summary>
public class EmpatheticPromptShortcut : IPromptShortcut
{
    public static string GetName => "💖 Empathetic";
    public int SortOrder => -140;
    public string Name => GetName;
    /// <summary>
    /// Links this entry to the Change Tone submenu by name.
    /// </summary>
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Null or empty input throws NoInputException carrying EmptyMessage.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            throw new NoInputException(EmptyMessage);
        }
        // Adds the EMPATHETIC task tag in front of the raw text.
        return "#[EMPATHETIC]: " + textContent;
    }
}

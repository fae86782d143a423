/*
 * Tone child under "Change Tone" that tags non-empty text with "#[CONFIDENT]: ".
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class ConfidentPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "💪 Confident";
    public int SortOrder => -130;
    public string Name => GetName;
    /// <summary>
    /// Links this entry to the "Change Tone" parent through that class's static name, not through a
    /// copied string.
    /// </summary>
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Null or "" input throws NoInputException after EmptyMessage is set to the message for
        // the current editor. Whitespace-only text is still tagged.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[CONFIDENT]: " + textContent;
    }
}

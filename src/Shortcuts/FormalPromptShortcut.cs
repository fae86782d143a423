/*
 * Tone child under "Change Tone" that tags non-empty text with "#[FORMAL]: ".
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class FormalPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "🤵 Formal";
    public int SortOrder => -100;
    public string Name => GetName;
    /// <summary>
    /// Same parent link as the other tone entries, taken from ChangeTonePromptShortcut.GetName.
    /// </summary>
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Null or "" input throws NoInputException with the editor-specific message also kept in
        // EmptyMessage. Whitespace-only text is still tagged.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[FORMAL]: " + textContent;
    }
}

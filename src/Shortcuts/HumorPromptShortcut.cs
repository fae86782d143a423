/*
 * Tone child under "Change Tone" that tags non-empty text with "#[HUMOR]: ".
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class HumorPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "😂 Humorous";
    /// <summary>
    /// Shares -50 with FormattingPromptShortcut, although that one has no parent and this one sits
    /// under "Change Tone".
    /// </summary>
    public int SortOrder => -50;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Null or "" input throws NoInputException after EmptyMessage is set to the missing-input
        // text for the current editor. Whitespace-only text is not rejected.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[HUMOR]: " + textContent;
    }
}

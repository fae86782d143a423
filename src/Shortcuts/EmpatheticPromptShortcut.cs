/*
 * Tone child under "Change Tone" that tags non-empty text with "#[EMPATHETIC]: ".
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class EmpatheticPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "💖 Empathetic";
    public int SortOrder => -140;
    public string Name => GetName;
    /// <summary>
    /// Reads the parent name from ChangeTonePromptShortcut, so both stay in step.
    /// </summary>
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Null or "" input throws after the editor-specific missing-input text is stored in
        // EmptyMessage. Any other string, even only spaces, goes through.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[EMPATHETIC]: " + textContent;
    }
}

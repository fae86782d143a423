/*
 * Builds the "#[SUMMARIZESHORT]" prompt for the top-level Summarize (short) entry from the
 * selected text.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Top-level shortcut that asks for a one-sentence summary of the selected text.
/// </summary>
public class SummarizeShortPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Summarize (short)";
    public int SortOrder => -80;
    public string Name => GetName;
    public string? ParentName => null;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // Null or empty input stores the editor-specific message in EmptyMessage and throws
        // NoInputException; EmptyMessage is not cleared by a later successful call.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        // The selected text comes after the tag without change.
        return "#[SUMMARIZESHORT]: " + textContent;
    }
}

/*
 * Builds the "#[SUMMARIZE]" prompt for the top-level Summarize entry from the selected text.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Top-level shortcut that asks for a summary of the selected text.
/// </summary>
public class SummarizePromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Summarize";
    public int SortOrder => -90;
    public string Name => GetName;
    public string? ParentName => null;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // An empty or null selection ends the call with NoInputException, after EmptyMessage is
        // set to the message for the rich text editor or for a plain field; spaces alone still
        // pass.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        // The text is appended unchanged after the tag.
        return "#[SUMMARIZE]: " + textContent;
    }
}

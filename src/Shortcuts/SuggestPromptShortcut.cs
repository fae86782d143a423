/*
 * Builds the "#[SUGGEST]" prompt for the top-level Continue writing entry from the selected text.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Top-level shortcut that asks the AI to continue the selected text.
/// </summary>
public class SuggestPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Continue writing";
    public int SortOrder => -100;
    public string Name => GetName;
    public string? ParentName => null;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // Without text there is nothing to continue: EmptyMessage gets the message for the current
        // editor kind and NoInputException is thrown; whitespace-only text is not caught here.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        // The prompt is the tag followed by the selected text unchanged.
        return "#[SUGGEST]: " + textContent;
    }
}

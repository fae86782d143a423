/*
 * Builds the "#[SHORTEN]" prompt for the top-level Shorten entry from the selected text.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Top-level shortcut that asks the AI to make the selected text shorter.
/// </summary>
public class ShortenPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Shorten";
    public int SortOrder => -60;
    public string Name => GetName;
    public string? ParentName => null;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // A null or empty selection sets EmptyMessage to the rich-text or plain-field message and
        // throws NoInputException, so no prompt is returned; whitespace alone passes.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        // The selected text follows the tag as it is.
        return "#[SHORTEN]: " + textContent;
    }
}

/*
 * Builds the "#[SERIOUS]" prompt for the Serious tone entry, which sits under the Change tone menu
 * through ParentName.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class SeriousPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "🧐 Serious";
    public int SortOrder => -160;
    public string Name => GetName;
    public string? ParentName => ChangeTonePromptShortcut.GetName;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        // Null or empty text throws NoInputException after storing the editor-specific message in
        // EmptyMessage; text of only spaces is not refused.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        // The tag leads the prompt and the selected text follows it unchanged.
        return "#[SERIOUS]: " + textContent;
    }
}

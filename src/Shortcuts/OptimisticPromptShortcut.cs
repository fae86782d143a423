/*
 * Builds the optimistic-tone prompt by putting an #[OPTIMISTIC] tag in front of the selected text.
 * It appears under the change-tone menu and is sorted by its SortOrder value.
 */
using EPiServer.Core;
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class OptimisticPromptShortcut : IPromptShortcut
{
    public static string GetName => "🌟 Optimistic";
    public int SortOrder => -170;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // The test does not trim, so text made only of whitespace still produces a prompt.
        if (string.IsNullOrEmpty(textContent))
        {
            // EmptyMessage is set before the throw, and its wording depends on whether the call
            // came from the rich-text editor.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }
        // For example, "sales fell" becomes "#[OPTIMISTIC]: sales fell".
        return "#[OPTIMISTIC]: " + textContent;
    }
}

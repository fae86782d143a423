/*
 * Builds the provocative-tone prompt by putting a #[PROVOCATIVE] tag in front of the selected
 * text. It appears as a child of the change-tone menu.
 */
using EPiServer.Core;
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class ProvocativePromptShortcut : IPromptShortcut
{
    public static string GetName => "🌶️ Provocative";
    public int SortOrder => -90;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Text that is null or empty is rejected here, while whitespace-only text goes through
        // untrimmed.
        if (string.IsNullOrEmpty(textContent))
        {
            // The message stored here becomes the exception text; it uses rich-text wording when
            // isRichTextEditor is true.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }
        // For example, "try it" becomes "#[PROVOCATIVE]: try it".
        return "#[PROVOCATIVE]: " + textContent;
    }
}

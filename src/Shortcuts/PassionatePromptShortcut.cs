/*
 * Builds the passionate-tone prompt by putting a #[PASSIONATE] tag in front of the selected text,
 * and places the item under the change-tone menu. Missing text ends the call with NoInputException
 * instead of returning a prompt.
 */
using EPiServer.Core;
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class PassionatePromptShortcut : IPromptShortcut
{
    public static string GetName => "❤️ Passionate";
    public int SortOrder => -120;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // A null or empty string fails this check, but whitespace does not.
        if (string.IsNullOrEmpty(textContent))
        {
            // This sets the message on the instance and also passes it in the exception; the
            // rich-text editor gets its own variant.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }
        // For example, "we bake bread" becomes "#[PASSIONATE]: we bake bread".
        return "#[PASSIONATE]: " + textContent;
    }
}

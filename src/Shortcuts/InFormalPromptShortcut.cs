/*
 * Builds the informal-tone rewrite prompt by putting a fixed #[INFORMAL] tag in front of the
 * selected text. It appears as a child of the change-tone menu.
 */
using EPiServer.Core;
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class InFormalPromptShortcut : IPromptShortcut
{
    public static string GetName => "😜 Informal";
    public int SortOrder => -190;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Only null or empty input is rejected, so text made only of whitespace still passes and
        // gets the tag.
        if (string.IsNullOrEmpty(textContent))
        {
            // The message is stored on the instance before the throw, so it matches the exception
            // text; rich-text callers get the wording meant for them.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }
        // For example, "see you soon" becomes "#[INFORMAL]: see you soon".
        return "#[INFORMAL]: " + textContent;
    }
}

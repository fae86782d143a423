/*
 * Builds the sales-tone prompt by putting a #[SALES] tag in front of the selected text. It appears
 * under the change-tone menu.
 */
using EPiServer.Core;
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class SalesPromptShortcut : IPromptShortcut
{
    public static string GetName => "💰 Sales";
    public int SortOrder => -110;
    public string Name => GetName;
    public string ParentName => ChangeTonePromptShortcut.GetName;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Whitespace is not trimmed, so only null or empty input reaches the throw.
        if (string.IsNullOrEmpty(textContent))
        {
            // The exception carries the same text stored in EmptyMessage, chosen by editor type.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }
        // For example, "new range" becomes "#[SALES]: new range".
        return "#[SALES]: " + textContent;
    }
}

/*
 * Builds the spelling-and-grammar prompt by putting a "#[SPELLCHECK]: " tag in front of the
 * selected text, and refuses empty input.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class CheckSpellingPromptShortcut(IContentLoader contentLoader) : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Fix spelling & grammar";
    public int SortOrder => -20;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Null or "" input is rejected, but whitespace-only text passes this check and gets
        // tagged.
        if (string.IsNullOrEmpty(textContent))
        {
            // EmptyMessage is set before the throw so that readers of the property see the same
            // text as the exception. The rich-text editor gets its own wording.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[SPELLCHECK]: " + textContent;
    }
}

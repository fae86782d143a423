using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Top-level "Elaborate" shortcut that puts "#[ELABORATE]: " in front of the selected text. It also
/// implements IResultOption, though it declares no members of its own for that interface.
/// </summary>
public class ElaboratePromptShortcut(IContentLoader contentLoader) : IPromptShortcut, IResultOption
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Elaborate";
    public int SortOrder => -105;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Rejects null or "" input: EmptyMessage gets the variant for the rich-text editor or
        // plain field, and the same text goes into NoInputException.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[ELABORATE]: " + textContent;
    }
}

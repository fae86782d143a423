/*
 * Top-level "Get Feedback" shortcut that tags non-empty text with "#[FEEDBACK]: ".
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class FeedbackPromptShortcut : IPromptShortcut, IResultOption
{
    public bool Enabled { get; set; } = true;
    /// <summary>
    /// Extra flag beyond the other shortcuts, on by default.
    /// </summary>
    public bool OpenResultInPopup { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Get Feedback";
    public int SortOrder => -10;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Null or "" input is refused with the missing-input message for the current editor type,
        // and that message is stored in EmptyMessage before the throw.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        return "#[FEEDBACK]: " + textContent;
    }
}

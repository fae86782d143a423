using System.Globalization;
using EPiServer;
using EPiServer.Core;

using Microsoft.Extensions.Configuration;


namespace Talrinix.Optimizely.AIAssistant.Shortcuts;


/// <summary>
/// Shortcut that asks for feedback on the text and shows the result in a popup.
/// </summary>
public class FeedbackPromptShortcut : IPromptShortcut, IResultOption
{
    public static string GetName => "Get Feedback";
    public int SortOrder => -10;
    public string Name => GetName;
    public string? ParentName => null;
    public bool Enabled { get; set; } = true;
    /// <summary>
    /// True by default, so the result opens in a popup and is not written back into the field.
    /// </summary>
    public bool OpenResultInPopup { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Empty input throws rather than asking for feedback on nothing.
        if (string.IsNullOrEmpty(textContent))
        {
            EmptyMessage = isRichTextEditor
                ? "Please highlight the text that you would like the AI to process"
                : "The input field is empty";
            throw new NoInputException(EmptyMessage);
        }

        // Adds the FEEDBACK tag in front of the unchanged text.
        return "#[FEEDBACK]: " + textContent;
    }
}

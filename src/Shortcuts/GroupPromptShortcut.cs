/*
 * Pass-through entry named "More", switched off by default for ordinary fields.
 */
using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class GroupPromptShortcut : IPromptShortcut
{
    /// <summary>
    /// Defaults to false here, while EnabledInRichTextEditor defaults to true.
    /// </summary>
    public bool Enabled { get; set; } = false;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "More";
    public int SortOrder => -30;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Returns the input unchanged and does no empty check.
        return textContent;
    }
}

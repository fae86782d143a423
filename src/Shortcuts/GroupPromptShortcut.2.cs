using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Root entry named "More" that only groups a submenu.
/// </summary>
public class GroupPromptShortcut : IPromptShortcut
{
    public static string GetName => "More";
    public int SortOrder => -30;
    public string Name => GetName;
    public string? ParentName => null; // if you want it to be the parent menu for a submenu.
    /// <summary>
    /// Enabled defaults to false, so the group is hidden until switched on.
    /// </summary>
    public bool Enabled { get; set;}
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, string? currentProperty, bool isRichTextEditor)
    {
        // Returns the input unchanged and never throws on empty input.
        return textContent; // No prompt generation needed for grouping.
    }
}

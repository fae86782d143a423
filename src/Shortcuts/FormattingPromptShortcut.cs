/*
 * Pass-through menu entry named "Formatting ", turned off by default and used as the parent of the
 * heading-levels shortcut.
 */
using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class FormattingPromptShortcut : IPromptShortcut
{
    /// <summary>
    /// The trailing space is part of the name. HeadingLevelsPromptShortcut reads this same
    /// property, so the two still match.
    /// </summary>
    public static string GetName => "Formatting ";
    public int SortOrder => -50;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        return textContent;
    }

    /// <summary>
    /// Off by default, while the rich-text editor flag stays on.
    /// </summary>
    public bool Enabled { get; set; } = false;
    public bool EnabledInRichTextEditor { get; set; } = true;
}

/*
 * Builds an SEO title prompt. It quotes the selected text, or uses a ::this:: placeholder when the
 * text is blank. It is a root-menu item that starts disabled.
 */
using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class SeoTitlePromptShortcut : IPromptShortcut
{
    public int SortOrder => -110;
    /// <summary>
    /// The name is inline here because this class has no static GetName.
    /// </summary>
    public string Name => "SEO Title";
    public string? ParentName => null;
    public bool Enabled { get; set; }
    public bool EnabledInRichTextEditor { get; set; }
    public string? EmptyMessage {get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, string? currentProperty, bool isRichTextEditor)
    {
        // Trimming first makes whitespace-only text count as blank.
        if (string.IsNullOrEmpty(textContent?.Trim()))
        {
            return "#[SEOTITLE]: ::this::";
        }
        else
        {
            // For example, Spring offers becomes #[SEOTITLE]: "Spring offers".
            return $"#[SEOTITLE]: \"{textContent}\"";
        }
    }
}

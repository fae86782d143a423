using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// "Translate" menu entry; the menu adds the content language as its submenu. An empty field gives
/// the bare "#[TRANSLATE]" marker, on which ApiController looks for the property's text in another
/// language of the same content.
/// </summary>
public class TranslatePromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public static string GetName => "Translate";
    public int SortOrder => -95;
    public string Name => GetName;
    public string? ParentName => null;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture,
        string? currentProperty, bool isRichTextEditor)
    {
        return string.IsNullOrWhiteSpace(textContent)
            ? "#[TRANSLATE]"
            : $"#[TRANSLATE]: to {currentCulture.EnglishName}: {textContent}";
    }
}

/*
 * Builds an SEO keywords prompt from the selected text. If there is no text, it uses a fixed
 * ::this:: placeholder instead. It is a root-menu item, and it never throws.
 */
using System.Globalization;
using EPiServer.Core;


namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class SEOKeywordsPromptShortcut : IPromptShortcut
{
    private readonly EPiServer.IContentLoader contentLoader;

    public SEOKeywordsPromptShortcut(EPiServer.IContentLoader contentLoader)
    {
        this.contentLoader = contentLoader;
    }

    public static string GetName => "SEO Keywords";
    public int SortOrder => -50;
    public string Name => GetName;
    public string? ParentName => null;
    /// <summary>
    /// These flags have no initializer, so both start false until something sets them.
    /// </summary>
    public bool Enabled { get; set; }
    public bool EnabledInRichTextEditor { get; set; }
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, string? currentProperty,
        bool isRichTextEditor)
    {

        // The text is trimmed before the test, so whitespace-only input also takes the placeholder
        // branch instead of failing.
        if (string.IsNullOrEmpty(textContent?.Trim()))
        {
            // A constant prompt is returned whatever the current content or culture.
            return "#[KEYWORDS]: ::this::";
        }
        else
        {
            // The untrimmed text is wrapped in quotes: red shoes becomes #[KEYWORDS]: "red shoes".
            // Quotes already inside the text are left as they are.
            return $"#[KEYWORDS]: \"{textContent}\"";
        }
    }
}

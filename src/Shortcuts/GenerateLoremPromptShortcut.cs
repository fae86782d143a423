/*
 * Returns a fixed request for 25 words of lorem ipsum, ignoring the text, page, culture and
 * property it is given.
 */
using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class GenerateLoremPromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    public int SortOrder => -107;

    public string Name => "Generate Lorem ipsum (25 words)";

    public string ParentName => null;

    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture, string currentProperty, bool isRichTextEditor)
    {
        // The $ prefix has no holes to fill. No empty-input check is made, so this works with
        // nothing selected.
        return $"#generate lorem ipsum with 25 words, do not comment, just output the result.";
    }
}

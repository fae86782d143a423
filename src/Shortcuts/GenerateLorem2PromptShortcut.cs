/*
 * Returns a fixed request for 60 words of lorem ipsum, ignoring every argument.
 */
using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class GenerateLorem2PromptShortcut : IPromptShortcut
{
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;

    /// <summary>
    /// One step after the 25-word entry's -107; HeadingLevelsPromptShortcut also uses -107.
    /// </summary>
    public int SortOrder => -106;

    public string Name => "Generate Lorem ipsum (60 words)";

    public string ParentName => null;

    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture, string currentProperty, bool isRichTextEditor)
    {
        // The string is constant, and no input check is made, so this runs with nothing selected.
        return $"#generate lorem ipsum with 60 words, do not comment, just output the result.";
    }
}

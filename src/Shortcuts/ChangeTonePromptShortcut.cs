/*
 * Menu entry "Change Tone", which passes the text through unchanged; the tone shortcuts set their
 * ParentName to its GetName.
 */
using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class ChangeTonePromptShortcut : IPromptShortcut
{
    /// <summary>
    /// Child shortcuts read this static name, so renaming it here also moves them under the new
    /// label.
    /// </summary>
    public static string GetName => "Change Tone";

    public int SortOrder => -40;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }
    public bool Enabled { get; set; } = true;

    public bool EnabledInRichTextEditor { get; set; } = true;

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Returns the input as is, with no empty check and no tag added.
        return textContent;
    }
}

/*
 * Builds a prompt that asks for HTML headings to be relevelled so that the top level is h2. It
 * sits under the "Formatting " entry, is turned off by default, and refuses both ordinary fields
 * and blank input.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class HeadingLevelsPromptShortcut : IPromptShortcut
{

    public int SortOrder => -107;

    public string Name => "Fix heading levels";

    public string ParentName => FormattingPromptShortcut.GetName;

    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture, string currentProperty, bool isRichTextEditor)
    {
        // Only applicable in the rich text editor; elsewhere no AI call is made.
        if (!isRichTextEditor)
        {
            EmptyMessage = HelperService.ShortcutNotApplicable;
            throw new NoInputException(EmptyMessage);
        }

        // Unlike the tone shortcuts, this trims first, so "   " is rejected as well as null and
        // "". Because isRichTextEditor is already true here, the ternary always picks the
        // rich-text editor message.
        if (string.IsNullOrEmpty(textContent?.Trim()))
        {
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            throw new NoInputException(EmptyMessage);
        }

        var prompt =
            $$"""
              #I have an HTML chunk that I would like to modify to conform to WCAG AA level guidelines. Please follow these instructions:

                              Ensure that the top-level headings in the following HTML chunk are h2.
                              If you find any h1 tags, change them to h2.
                              Adjust all subheadings accordingly by leveling down each heading size by one level (e.g., h2 to h3, h3 to h4, etc.).

                              Return only the modified HTML code. Do not include explanations or comments.

                              Here is the HTML code: 

                              {{textContent}}
              """;

        return prompt;
    }

    /// <summary>
    /// Off by default, while EnabledInRichTextEditor stays true.
    /// </summary>
    public bool Enabled { get; set; } = false;
    public bool EnabledInRichTextEditor { get; set; } = true;
}

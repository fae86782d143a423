/*
 * Builds a fixed prompt asking for an accessible HTML FAQ section drawn from the page, and is
 * allowed only in the rich-text editor. The page reaches the AI service through the ::this::
 * placeholder. The selected text is never read, so an empty selection is accepted.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class FaqPromptShortcut : IPromptShortcut
{
    public static string GetName => "Generate FAQ";
    public int SortOrder => -200;
    public string Name => GetName;
    public string ParentName => null;
    public string EmptyMessage { get; set; }

    public string GeneratePrompt(string textContent, IContent currentContent, CultureInfo currentCulture,
        string currentProperty, bool isRichTextEditor)
    {
        // Only applicable in the rich text editor; elsewhere no AI call is made.
        if (!isRichTextEditor)
        {
            EmptyMessage = HelperService.ShortcutNotApplicable;
            throw new NoInputException(EmptyMessage);
        }

        // The string is verbatim and interpolated but contains no {…} holes, so "::this::" and all
        // the numbered instructions reach the caller exactly as written.
        var promptInput =
            $@"#I need you to generate a comprehensive FAQ section based on the following content.

Instructions:
1. Generate 5-8 frequently asked questions and their answers based on the page content
2. Focus primarily on the MainBody content but consider all provided page information
3. Questions should be specific to the domain/topic of the page
4. Format the FAQ as an HTML section with proper semantic markup:
   - Use <section open> with appropriate aria-label
   - Each Q&A pair should be in a <details open> element with <summary> for the question
   - Structure answers with appropriate headings, paragraphs, and lists as needed
   - Ensure all HTML is valid and follows WCAG AA accessibility guidelines
5. Questions should be direct and concise
6. Answers should be comprehensive but not overly lengthy (2-4 paragraphs maximum per answer)
7. Include relevant details from the page content
8. Bullet points can be used in answers for clarity
9. Add heading h2 Frequently Asked Questions

Here is the page content as a Json to analyze:
::this::

Return only the generated FAQ HTML, no explanations or additional text.";

        return promptInput;
    }

    /// <summary>
    /// Declared after the method, these default to on for both ordinary fields and the rich-text
    /// editor.
    /// </summary>
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
}

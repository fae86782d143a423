/*
 * This is the generic root-menu entry. Its prompt is the selected text returned unchanged, with no
 * tag added.
 */
using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

public class PromptShortcut : IPromptShortcut, IJavascriptPromptShortcut
{
    public static string GetName => "Ask AI Assistant";
    public int SortOrder => -200; // First item on root menu.
    public string Name => GetName;
    public string? ParentName => null;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    /// <summary>
    /// Unlike the tone shortcuts, this has a fixed default, and GeneratePrompt never changes it.
    /// </summary>
    public string EmptyMessage { get; set; } = "No input was provided.";
    public string Javascript => "prompt"; // Show a popup to enter additional instructions.
    public bool OpenResult => false;

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // No check is made, so null or empty input is returned as it is and no NoInputException is
        // thrown.
        return textContent;
    }
}

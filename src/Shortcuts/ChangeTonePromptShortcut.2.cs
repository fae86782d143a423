using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Parent menu for the tone shortcuts; their ParentName equals this GetName.
/// </summary>
public class ChangeTonePromptShortcut : IPromptShortcut
{
    public static string GetName => "Change Tone";
    /// <summary>
    /// Menu position on the root; lower values come first.
    /// </summary>
    public int SortOrder => -40;
    public string Name => GetName;
    /// <summary>
    /// Null places this entry on the root menu.
    /// </summary>
    public string? ParentName => null;
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, 
        string? currentProperty, bool isRichTextEditor)
    {
        // Returns the input unchanged; as a group entry it builds no prompt of its own.
        return textContent;
    }
}

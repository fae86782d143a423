using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Services;
using Talrinix.Optimizely.AIAssistant.Personas;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Shortcuts;

/// <summary>
/// Tone option under Change Tone, despite its late sort value.
/// </summary>
public class SimplisticPromptShortcut : IPromptShortcut
{
    // Initialize a logger instance using the AIAssistantLogCategory.
    private readonly EPiServer.Logging.ILogger logger = EPiServer.Logging.LogManager.GetLogger(typeof(AIAssistantLogCategory));

    public static string GetName => "🧒 Simplistic"; // Static property to return the name of the prompt shortcut.
    /// <summary>
    /// -15 is higher than every other tone option, so this sorts last in the submenu.
    /// </summary>
    public int SortOrder => -15;
    public string Name => GetName; // Instance property to return the name of the prompt shortcut.
    /// <summary>
    /// Nests this entry under the Change Tone submenu.
    /// </summary>
    public string? ParentName => ChangeTonePromptShortcut.GetName; // The name of the parent shortcut for submenus; return null for root menu.
    public bool Enabled { get; set; } = true;
    public bool EnabledInRichTextEditor { get; set; } = true;
    public string? EmptyMessage { get; set; }

    public string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, string? currentProperty, bool isRichTextEditor)
    {
        // Only null or empty input is rejected; whitespace-only text is sent on.
        if (string.IsNullOrEmpty(textContent))
        {
            // Rich-text users are asked to highlight text; other inputs are called empty.
            EmptyMessage = isRichTextEditor ? HelperService.ShortcutMissingInputRTE : HelperService.ShortcutMissingInput;
            // The caller shows the message of this exception.
            throw new NoInputException(EmptyMessage);
        }
        // Example: "Hi" becomes "#[SIMPLISTIC]: Hi".
        return "#[SIMPLISTIC]: " + textContent; // Construct the prompt.
    }
}

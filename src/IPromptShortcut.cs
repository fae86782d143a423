using System.Globalization;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// A menu entry of the assistant. GeneratePrompt turns the editor's text into the prompt sent to
/// the AI service; ParentName places the entry in a submenu.
/// </summary>
public interface IPromptShortcut
{
    string Name { get; }
    string? ParentName { get; }
    bool Enabled { get; set; }
    bool EnabledInRichTextEditor { get; set; }
    int SortOrder { get; }
    string? EmptyMessage { get; set; }
    string? GeneratePrompt(string? textContent, IContent? currentContent, CultureInfo currentCulture, string? currentProperty, bool isRichTextEditor);
}

/*
 * Chat-scoped tool pack whose id is "UITools", not the class name. Its text describes
 * OpenContentVersion, which opens a content item in the editor from a content ID and an optional
 * language code.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class UIToolPack : IToolPack
{
    public const string PackageId = "UITools";
    public string Id => PackageId;
    /// <summary>
    /// Because the literal is verbatim, it keeps its indented lines and its trailing newline
    /// exactly as written.
    /// </summary>
    public string Instructions => @"You have access to UI navigation tools for the CMS editor interface:
- OpenContentVersion: Opens a specific content item (page, block, or image) in the CMS editor UI for editing
  * Use this when users want to navigate to or edit specific content
  * Requires a content ID and optionally a language code
  * This triggers a UI action in the CMS to open the content editor
  * Always confirm you have the correct content ID before using this tool
  
These tools help users navigate the CMS interface programmatically. They are most useful when:
- User asks to 'open', 'edit', 'go to', or 'navigate to' specific content
";
    public ToolScope Scope => ToolScope.Chat;
}

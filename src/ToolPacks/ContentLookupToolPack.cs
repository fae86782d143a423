/*
 * Chat-scoped tool pack with the id "ContentLookup" for tools that find content by URL or name and
 * resolve content references. Its text states that these tools do not modify content.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class ContentLookupToolPack : IToolPack
{
    public const string PackageId = "ContentLookup";

    public string Id => PackageId;
    public string Instructions => 
@"You have access to tools for finding and resolving CMS content.

Use this tool pack when the user needs to:
- Find a page or block by URL
- Search for content by name
- Resolve a page to its content ID or content reference
- Find child content under a page
- Locate content before reading, updating, or publishing it

These tools only locate or retrieve content references. They do not modify content.";
    public ToolScope Scope => ToolScope.Chat;
}

/*
 * Chat-scoped tool pack with the id "ContentDetails" that describes read-only inspection of
 * properties, metadata and version history. Its text asks the model to use the pack before an
 * update when names, types, values or versions need checking.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class ContentDetailsToolPack : IToolPack
{
    public const string PackageId = "ContentDetails";

    public string Id => PackageId;
    public string Instructions => 
@"You have access to tools for inspecting CMS content details.

Use this tool pack when the user needs to:
- Read page or block properties
- Inspect available property names and types
- Check current property values
- Inspect content metadata
- Check version history
- Determine which version is published or being edited
- Validate fields before updating content

These tools are read-only and do not modify content.

Use this pack before an update when the property name, type, current value, or content version needs to be verified.";
    public ToolScope Scope => ToolScope.Chat;
}

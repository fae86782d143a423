/*
 * Chat-scoped tool pack with the id "Update". Its text tells the model to ask before changes, to
 * check property names and types, and to batch edits through
 * UpdateMultiplePropertiesOnPageOrBlock.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class UpdateToolPack : IToolPack
{
    public const string PackageId = "Update";
    public string Id => PackageId;
    public string Instructions => @"You have access to content update tools. When updating content:
- Always ask for user permission before making changes
- Use UpdateMultiplePropertiesOnPageOrBlock to update multiple properties in one operation
- Validate property names and types before attempting updates
- Provide clear feedback about what was updated";
    public ToolScope Scope => ToolScope.Chat;
}

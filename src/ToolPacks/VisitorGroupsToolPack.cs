/*
 * Chat-scoped tool pack with the id "VisitorGroups" that describes read-only tools to list, search
 * and inspect visitor groups and their role mappings.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class VisitorGroupsToolPack : IToolPack
{
    public const string PackageId = "VisitorGroups";
    public string Id => PackageId;
    public string Instructions => 
@"You have access to visitor group tools.

Use this tool pack when the user needs to:
- List visitor groups
- Search for a visitor group
- Inspect visitor group configuration
- Inspect visitor group role mappings
- Work with personalization context involving visitor groups

These tools are read-only.";
    public ToolScope Scope => ToolScope.Chat;
}

/*
 * Chat-scoped tool pack with the id "AssistantManagement". Its text tells the model to ask before
 * creating or changing assistants and to check name, instructions and type.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class AssistantManagementToolPack : IToolPack
{
    public const string PackageId = "AssistantManagement";
    public string Id => PackageId;
    public string Instructions => @"You have access to assistant management tools. When managing assistants:
- Always ask for user permission before creating or modifying assistants
- Provide clear feedback about what was created or modified
- Validate that required fields (name, instructions, type) are populated
- Use 'Organization' type for shared assistants or 'Personal' for user-specific assistants";
    public ToolScope Scope => ToolScope.Chat;
}

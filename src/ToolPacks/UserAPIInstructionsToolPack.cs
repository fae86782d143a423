/*
 * Chat-scoped tool pack for quick instructions, which are user shortcuts kept apart from AI
 * instructions. Its id repeats the full class name, and its text lists the areas All, Chat and
 * Field.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class UserAPIInstructionsToolPack : IToolPack
{
    public const string PackageId = "UserAPIInstructionsToolPack";
    public string Id => PackageId;
    public string Instructions => @"You have access to quick instruction tools API. These are shortcuts for users in the chat, not AI Instructions. When managing quick instructions:
- Always ask for user permission before creating or modifying instructions
- Provide clear feedback about what was created or modified
- Validate that required fields are populated
- Instructions can be organized by area (All, Chat, Field)";
    public ToolScope Scope => ToolScope.Chat;
}

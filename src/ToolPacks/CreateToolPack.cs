/*
 * Chat-scoped tool pack with the id "Create". Its text tells the model to ask before creating
 * content or language versions and to check language codes against the site languages.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class CreateToolPack : IToolPack
{
    public const string PackageId = "Create";
    public string Id => PackageId;
    public string Instructions => @"You have access to content creation tools. When creating content:
- Always ask for user permission before creating new content or language versions
- Validate language codes against available site languages
- Provide clear feedback about what was created
- Ensure required fields are populated";
    public ToolScope Scope => ToolScope.Chat;
}

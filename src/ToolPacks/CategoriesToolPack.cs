/*
 * Chat-scoped tool pack with the id "Categories" that describes read-only category and taxonomy
 * lookups. Its text sends changes to category assignments to the pack whose id is "Update".
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class CategoriesToolPack : IToolPack
{
    public const string PackageId = "Categories";

    public string Id => PackageId;
    public string Instructions => 
@"You have access to CMS category and taxonomy tools.

Use this tool pack when the user needs to:
- List available categories
- Find a category by name or ID
- Inspect category details
- Navigate the category hierarchy
- See which categories are assigned to content
- Find child categories under a parent category

These tools are read-only.
For changing category assignments, use the Update tool pack.";
    public ToolScope Scope => ToolScope.Chat;
}

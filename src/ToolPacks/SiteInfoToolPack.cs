/*
 * Chat-scoped tool pack with the id "SiteInfo" that describes read-only tools for site languages,
 * the start page and site-level settings needed by other operations.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class SiteInfoToolPack : IToolPack
{
    public const string PackageId = "SiteInfo";

    public string Id => PackageId;
    public string Instructions => 
@"You have access to CMS site information tools.

Use this tool pack when the user needs to:
- List enabled site languages
- Resolve the CMS start page
- Inspect basic site-level configuration required for another CMS operation

These tools are read-only.";
    public ToolScope Scope => ToolScope.Chat;
}

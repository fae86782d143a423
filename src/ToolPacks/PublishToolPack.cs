/*
 * Chat-scoped tool pack with the id "Publish". Its text tells the model to ask before publishing
 * or unpublishing, to check status first, and to allow scheduling for future dates.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class PublishToolPack : IToolPack
{
    public const string PackageId = "Publish";
    public string Id => PackageId;
    public string Instructions => @"You have access to publishing tools. When managing publication:
- Always ask for user permission before publishing or unpublishing content
- Check content status before attempting to publish
- Support scheduled publishing with future dates
- Provide clear feedback about publication status changes";
    public ToolScope Scope => ToolScope.Chat;
}

/*
 * Describes a chat-scoped tool pack with the id "AssistantInstructions". Its text tells the model
 * to list instruction IDs first, to fetch a full instruction before writing, and to fetch
 * translation guidance before translating.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class AssistantInstructionsToolPack : IToolPack
{
    /// <summary>
    /// Id returns this constant, so other code can refer to the pack through PackageId without an
    /// instance.
    /// </summary>
    public const string PackageId = "AssistantInstructions";

    public string Id => PackageId;
    /// <summary>
    /// This text names the tools GetAIInstructions, GetAIInstruction and GetTranslationInstructions
    /// only as plain words. If those tools are renamed, the string must be edited by hand.
    /// </summary>
    public string Instructions => 
        @"You have access to AI instruction tools for CMS chat. These tools return system guidance for how to generate content, not UI quick-help text.

Required workflow in chat:
1. Start with GetAIInstructions to discover available instruction IDs by category and context.
2. Call GetAIInstruction(id) to fetch the full instruction text before generating, rewriting, translating, or reviewing content.
3. For translation tasks, call GetTranslationInstructions(targetLanguage, sourceLanguage) first, then apply translation-specific guidance.

How to choose instruction categories:
- ContentType: use when working with a specific page/block type.
- Field: use when writing or updating a specific property.
- Translation: use before translating content.
- Chat/General: use to align conversation behavior and global policy.

Translation behavior in CMS chat:
- Apply instructions to main content and nested/sub blocks.
- Only translate properties that are not already translated in the target language.
- Preserve existing translations, structure, and formatting.

Following this flow ensures consistent, policy-aligned output in CMS chat.";
    public ToolScope Scope => ToolScope.Chat;
}

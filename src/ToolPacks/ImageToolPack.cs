/*
 * Chat-scoped tool pack with the id "Image" for reading, analysing and updating image metadata.
 * Its text sends image property edits to UpdateImageProperties rather than
 * UpdateMultiplePropertiesOnPageOrBlock, and it asks for a matching URLSegment to be suggested
 * when Name changes.
 */
namespace Talrinix.Optimizely.AIAssistant.ToolPacks;

public class ImageToolPack : IToolPack
{
    public const string PackageId = "Image";
    public string Id => PackageId;
    /// <summary>
    /// The text also requires permission before updates and limits analysis to explicit requests.
    /// </summary>
    public string Instructions => @"You have access to image analysis and image property management tools. When working with images:
- Use GetImageProperties to read image metadata (Name/Title, URLSegment, Description, AltText, etc.)
- Use UpdateImageProperties to update image Name/Title, URLSegment, Description, and AltText (ALWAYS use this for images, NOT UpdateMultiplePropertiesOnPageOrBlock)
- When updating Name, automatically suggest updating URLSegment to match (sanitized, URL-friendly version)
- Use AskImageQuestions to analyze images and extract information
- Always check if the image content is already attached before running analysis
- Respect user privacy and only analyze images when explicitly requested
- When updating image properties, always ask for user permission first";
    public ToolScope Scope => ToolScope.Chat;
}

/*
 * Declares an empty subclass carrying every AiImageGenerationRequest member unchanged.
 */
namespace Talrinix.Optimizely.AIAssistant.Models;

public class AiImageInitRequest : AiImageGenerationRequest
{
}

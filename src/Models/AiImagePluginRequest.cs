/*
 * Declares an empty subclass that adds nothing to RequestModel's members.
 */
namespace Talrinix.Optimizely.AIAssistant.Models;

public class AiImagePluginRequest : RequestModel
{
}

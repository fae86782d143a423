/*
 * Hook that receives the outgoing suggestion request and the front-end model, and returns the
 * request to send.
 */
using Talrinix.Optimizely.AIAssistant.Models;

namespace Talrinix.Optimizely.AIAssistant
{
    public interface IPreProcessAIRequest
    {
        AiSuggestionRequest PreProcessData(AiSuggestionRequest modelToBeSentToAI, RequestModel jsonFromFrontEnd);
    }
}

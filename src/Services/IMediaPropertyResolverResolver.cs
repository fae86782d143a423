/*
 * Contract that receives a MediaData with its image request and extension, and returns the
 * MediaData to use.
 */
using EPiServer.Core;
using Talrinix.Optimizely.AIAssistant.Models;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    public interface IMediaPropertyResolverResolver
    {
        MediaData PostProcessMediaData(MediaData media, ImageRequest inputData, string extension);
    }
}

/*
 * Contract that asynchronously adds an asset from an ImageRequest under a parent content link and
 * yields a content reference.
 */
using EPiServer.Core;
using EPiServer.Security;
using Talrinix.Optimizely.AIAssistant.Models;
using System.Threading.Tasks;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    public interface IAssetService
    {
        public Task<ContentReference> AddAssetAsync(ContentReference parentContentLink, ImageRequest asset);
    }
}

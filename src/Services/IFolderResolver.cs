/*
 * Contract that picks an asset folder from a parent link and a download URL.
 */
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    public interface IFolderResolver
    {
        ContentReference GetAssetFolder(ContentReference parentContentLink, string downloadurl);
    }
}

using EPiServer;
using EPiServer.Core;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Puts generated images in an "AI Assistant" folder under the site's assets root, or under the
/// global assets root when the site has none. The folder is created on first use.
/// </summary>
public class DefaultFolderResolver(IContentRepository contentRepository) : IFolderResolver
{
    public const string FolderName = "AI Assistant";

    public ContentReference GetAssetFolder(ContentReference parentContentLink, string downloadurl)
    {
        var root = ContentReference.IsNullOrEmpty(SiteDefinition.Current.SiteAssetsRoot)
            ? SiteDefinition.Current.GlobalAssetsRoot
            : SiteDefinition.Current.SiteAssetsRoot;
        var folder = contentRepository.GetChildren<ContentFolder>(root).FirstOrDefault(f => f.Name == FolderName);
        if (folder != null)
        {
            return folder.ContentLink;
        }
        var newFolder = contentRepository.GetDefault<ContentFolder>(root);
        newFolder.Name = FolderName;
        return contentRepository.Save(newFolder, SaveAction.Publish, AccessLevel.NoAccess);
    }
}

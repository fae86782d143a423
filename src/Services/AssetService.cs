/*
 * Saves an image chosen by the editor as published media. AddAssetAsync downloads the file from
 * the request's path and takes the extension from the response's media type. It instantiates the
 * first concrete ImageData content type, places it in the folder that IFolderResolver returns, and
 * writes the bytes to a new blob. IMediaPropertyResolverResolver then post-processes it, and the
 * image is saved with AccessLevel.NoAccess.
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Framework.Blobs;
using EPiServer.Security;
using Talrinix.Optimizely.AIAssistant.Models;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Downloads a chosen image and saves it, published, as an image of the host's image content type
/// in the folder that the folder resolver picks.
/// </summary>
public class AssetService(IContentRepository contentRepository, IContentTypeRepository contentTypeRepository, IBlobFactory blobFactory,
    IFolderResolver folderResolver, IMediaPropertyResolverResolver mediaPropertyResolver) : IAssetService
{
    /// <summary>
    /// One client is shared by all downloads of this type.
    /// </summary>
    private static readonly HttpClient Client = new();

    public async Task<ContentReference> AddAssetAsync(ContentReference parentContentLink, ImageRequest asset)
    {
        using var response = await Client.GetAsync(asset.Path);
        response.EnsureSuccessStatusCode();
        // A response without a content type counts as PNG, and any type other than JPEG, WebP or
        // GIF also gets .png; for example image/svg+xml is named ai-image.png while MimeType stays
        // image/svg+xml.
        var mimeType = response.Content.Headers.ContentType?.MediaType ?? "image/png";
        var extension = mimeType switch
        {
            "image/jpeg" => ".jpg",
            "image/webp" => ".webp",
            "image/gif" => ".gif",
            _ => ".png"
        };

        // The host's own image type, such as an ImageFile class deriving from ImageData.
        var imageType = contentTypeRepository.List().Select(t => t.ModelType)
            .FirstOrDefault(t => t != null && typeof(ImageData).IsAssignableFrom(t) && !t.IsAbstract) ?? typeof(ImageData);
        // The chosen type needs a public parameterless constructor for Activator.CreateInstance.
        var image = (ImageData)Activator.CreateInstance(imageType)!;
        image.ParentLink = folderResolver.GetAssetFolder(parentContentLink, asset.Path);
        image.Language = System.Globalization.CultureInfo.InvariantCulture;
        image.Name = "ai-image" + extension;
        image.MimeType = mimeType;

        // A new GUID gives each image its own blob container.
        var blob = blobFactory.CreateBlob(Blob.GetContainerIdentifier(Guid.NewGuid()), extension);
        blob.Write(await response.Content.ReadAsStreamAsync());
        image.BinaryData = blob;

        // Runs after the blob is attached, so the resolver sees the binary data as well as the
        // request and the extension.
        image = (ImageData)mediaPropertyResolver.PostProcessMediaData(image, asset, extension);
        return contentRepository.Save(image, SaveAction.Publish, AccessLevel.NoAccess);
    }
}

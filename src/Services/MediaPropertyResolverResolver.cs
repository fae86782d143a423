/*
 * Copies the request's Name into the image's Description property, if it has one, and renames the
 * media to the text before the first period plus the given extension; a null request or empty Name
 * leaves the media unchanged.
 */
using Talrinix.Optimizely.AIAssistant.Models;
using EPiServer.Core;
using EPiServer.ServiceLocation;

namespace Talrinix.Optimizely.AIAssistant.Services;

[ServiceConfiguration(typeof(IMediaPropertyResolverResolver))]
public class MediaPropertyResolverResolver : IMediaPropertyResolverResolver
{
    public MediaPropertyResolverResolver()
    {
    }

    public MediaData PostProcessMediaData(MediaData mediaData, ImageRequest inputData, string extension)
    {
        if (!string.IsNullOrEmpty(inputData?.Name))
        {
            var propertyData = mediaData.Property["Description"];

            if (propertyData != null)
            {
                propertyData.Value = inputData.Name;
            }

            mediaData.Name = GetOnlyFirstMeaning(inputData.Name) + extension;


            // Names over 220 characters keep the first 220 characters of the name before the
            // extension, then the extension is appended.
            if (mediaData.Name.Length > 220) mediaData.Name = mediaData.Name.Substring(0, Math.Min(220, mediaData.Name.Length - extension.Length)) + extension;
        }

        return mediaData;
    }

    private string GetOnlyFirstMeaning(string longdescription)
    {
        if (!string.IsNullOrEmpty(longdescription))
        {
            // Text before the first period, trimmed: "Red car. Parked outside" gives "Red car".
            return longdescription.Split('.')[0]
                                  .Trim();
        }

        return string.Empty;
    }
}

using Talrinix.Optimizely.AIAssistant.Models;
using EPiServer.Core;
using EPiServer.ServiceLocation;

namespace Talrinix.Optimizely.AIAssistant.Services;

[ServiceConfiguration(typeof(IMediaPropertyResolverResolver))]
public class MediaPropertyResolverResolver : IMediaPropertyResolverResolver
{
    /// <summary>
    /// Description receives the full text when that property exists. The name uses only the first
    /// sentence, so "Red fox. Snow." with ".png" becomes "Red fox.png". An empty Name leaves just
    /// the extension.
    /// </summary>
    public MediaData PostProcessMediaData(MediaData mediaData, ImageRequest inputData, string extension)
    {
        var desc = ((ContentData)mediaData).Property["Description"];
        if (desc != null)
        {
            desc.Value = inputData.Name;
        }
        ((BasicContent)mediaData).Name = this.GetOnlyFirstMeaning(inputData.Name) + extension;
        return mediaData;
    }

    private string GetOnlyFirstMeaning(string longdescription)
    {
        if (!string.IsNullOrEmpty(longdescription))
        {
            return longdescription.Split('.')[0].Trim();
        }
        return string.Empty;
    }
}

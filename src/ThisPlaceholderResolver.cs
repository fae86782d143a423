/*
 * Maps a placeholder value of "this", compared in lower case after trimming, to text built from
 * the current content item. A null value comes back as null, and any other value gives null.
 */
using EPiServer.Core;
using EPiServer.Framework.Localization;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant;

public class ThisPlaceholderResolver : IPlaceholderResolver
{
    public ThisPlaceholderResolver()
    {
    }

    public int SortOrder => -120;

    public string ReplacePlaceholder(string placeholder, string value, IContent currentContent, CultureInfo currentCulture, string property, string text, bool isHtml = false)
    {
        if (value == null)
            return value;

        var values = value.Split(':');
        // A value that contains a colon, such as "this:x", splits into several parts and falls
        // through to null.
        if (values.Length == 1)
        {
            if (value.Trim().ToLower() == "this")
                return Services.HelperService.GetContentFromObject(currentContent);
        }
        return null;
    }
}

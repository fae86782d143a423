/*
 * Builds the img markup inserted into a rich-text property when an editor picks a media item.
 * GetHtml loads the media and takes a width from the caller. When the target content and property
 * name are given, that property's attribute settings can add a query string or replace the width.
 * Non-image media and unknown references yield plain error text instead of markup.
 */
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer;
using EPiServer.Core;
using EPiServer.Web;
using EPiServer.Web.Routing;

namespace Talrinix.Optimizely.AIAssistant;

public class AITinyMceTemplateResolver : IAITinyMceTemplateResolver
{
    private readonly IContentLoader _contentLoader;
    private readonly UrlResolver _urlResolver;
    private readonly TemplateResolver _templateResolver;
    private readonly IAssistantSettings _aiSettings;

    public AITinyMceTemplateResolver(IContentLoader contentLoader, UrlResolver urlResolver, TemplateResolver templateResolver, IAssistantSettings aiSettings)
    {
        _contentLoader = contentLoader;
        _urlResolver = urlResolver;
        _templateResolver = templateResolver;
        _aiSettings = aiSettings;
    }

    /// <summary>
    /// width defaults to 0 and may be null, and in either case no width attribute is written, while
    /// 300 gives width="300".
    /// </summary>
    public string GetHtml(ContentReference contentReference, string insertingToContentReference = null, string propname = null, string lang = null, int? width = 0)
    {
        if (!_contentLoader.TryGet<MediaData>(contentReference, out var mediaContent))
        {
            // Reached when the reference is missing or does not load as media.
            return "Content type not valid";
        }

        string queryString = null;
        string widthString = null;
        if (width > 0)
        {
            widthString = $" width=\"{width}\"";
        }

        if (!string.IsNullOrEmpty(insertingToContentReference))
        {
            // The version part is dropped so the content is loaded by its ID rather than a
            // specific version.
            var reference = new ContentReference(insertingToContentReference).ToReferenceWithoutVersion();
            if (_contentLoader.TryGet<IContent>(reference, out var content))
            {
                var attributes = HelperService.GetPropertyAttributes(content, propname);
                if (attributes != null)
                {
                    // A non-empty QueryParameters wins and keeps the caller's width, so
                    // QueryParameters "width=100" with width 300 yields a src ending "?width=100"
                    // plus width="300". Only without it does an ImageWidth above 0 replace the
                    // width.
                    if (!string.IsNullOrEmpty(attributes.QueryParameters))
                    {
                        queryString = "?" + attributes.QueryParameters;
                    }
                    else if (attributes.ImageWidth > 0)
                    {
                        widthString = $" width=\"{attributes.ImageWidth}\"";
                    }
                }
            }
        }

        if (mediaContent is ImageData)
        {
            // Alt text falls back to the media name, and each later property found overrides the
            // earlier one, so Description beats AltText, which beats AlternateText.
            var altText = mediaContent.Name;
            if (mediaContent.Property.TryGetPropertyValue<string>("AlternateText", out var alternateTextProp))
            {
                altText = alternateTextProp;
            }
            if (mediaContent.Property.TryGetPropertyValue<string>("AltText", out var altTextProp))
            {
                altText = altTextProp;
            }
            if (mediaContent.Property.TryGetPropertyValue<string>("Description", out var descriptionProp))
            {
                altText = descriptionProp;
            }
            // The query string is appended as is; a queryString of "?width=100" gives
            // "/img.png?width=100". Both attributes are HTML-encoded.
            var imageUrl = _urlResolver.GetUrl(mediaContent.ContentLink) + queryString;
            return $"<img src=\"{System.Net.WebUtility.HtmlEncode(imageUrl)}\"{widthString} class=\"ai-img\" alt=\"{System.Net.WebUtility.HtmlEncode(altText)}\"/>";
        }

        // Media that is not an image, such as a document or video, gets this text instead of
        // markup.
        return "Error - Content type not valid";
    }

}

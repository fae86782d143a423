using EPiServer;
using EPiServer.Cms.Shell;
using EPiServer.Core;
using EPiServer.Logging;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    /// <summary>
    /// Represents a placeholder resolver that replaces placeholders to get content from specific page.
    /// - Since patterns like these: {page}, {page:propertyName} could be used with {page:pageId}, {page:pageId:propertyName} resolvers. So this ensures that the
    /// PageIdResolver has a higher sort order than the PagePlaceholderResolver.
    /// </summary>
    public class PageIdPlaceholderResolver(IContentLoader contentLoader) : IPlaceholderResolver
    {
        private readonly IContentLoader contentLoader = contentLoader;
        private readonly ILogger logger = LogManager.GetLogger();
        private readonly string[] keywords = ["page", "pageid", "contentid", "blockid", "content"];

        /// <summary>
        /// Gets the sort order of the placeholder resolver.
        /// </summary>
        public int SortOrder => -110;

        /// <summary>
        /// Replaces a placeholder in a string with a specified value.
        /// </summary>
        /// <param name="placeholder">The placeholder to be replaced.</param>
        /// <param name="value">The value to replace the placeholder with.</param>
        /// <param name="currentContent">The current content object.</param>
        /// <param name="currentCulture">The current culture information.</param>
        /// <param name="property">The property.</param>
        /// <param name="text">The text.</param>
        /// <param name="isHtml">A boolean value indicating whether the text should be treated as HTML (default value = false).</param>
        /// <returns>The string with the placeholder replaced by the specified value, or null if the placeholder could not be resolved.</returns>
        public string? ReplacePlaceholder(string placeholder, string? value, IContent? currentContent, CultureInfo currentCulture, string? property, string? text, bool isHtml = false)
        {
            if (value == null)
            {
                return value;
            }

            int contentId = 0;
            string? propertyName = null;
            var parts = value.Split(':');

            if (parts.Length > 0 && int.TryParse(parts[0], out contentId) == false)
            {
                value = value.Trim().ToLower();
                if (keywords.Any(keyword => value.StartsWith(keyword)) && parts.Length > 1 && int.TryParse(parts[1], out contentId) && parts.Length > 2)
                {
                    // for {page:id:propertyName} case
                    propertyName = parts[2];
                }
            }

            if (contentId > 0 && contentLoader.TryGet(new ContentReference(contentId), currentCulture, out IContent? content))
            {
                if (!string.IsNullOrEmpty(propertyName))
                {
                    return HelperService.GetContentFromObject(content, propertyName, isHtml);
                }

                return HelperService.GetContentFromObject(content);
            }

            return null;
        }
    }
}

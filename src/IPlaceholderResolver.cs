/*
 * Contract that replaces a placeholder in text, using content, culture and property context.
 * SortOrder exposes an ordering value.
 */
using EPiServer;
using EPiServer.Core;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant
{
    public interface IPlaceholderResolver
    {
        int SortOrder { get; }
        string ReplacePlaceholder(string placeholder, string value, IContent currentContent, CultureInfo currentCulture, string currentProperty, string text, bool isHtml = false);
    }
}

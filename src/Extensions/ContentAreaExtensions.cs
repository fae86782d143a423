using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;

namespace Talrinix.Optimizely.AIAssistant.Extensions;

public static class ContentAreaExtensions
{
    /// <summary>
    /// Loads the content of the area's items that are of type T, in item order; items that cannot
    /// be loaded are skipped.
    /// </summary>
    public static List<T> ToContent<T>(this ContentArea contentArea) where T : IContentData
    {
        var loader = ServiceLocator.Current.GetInstance<IContentLoader>();
        return contentArea.FilteredItems
            .Select(item => loader.TryGet<T>(item.ContentLink, out var content) ? content : default)
            .Where(content => content != null)
            .ToList()!;
    }
}

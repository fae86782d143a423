/*
 * The example host's own MCP tool, registered with RegisterMcpToolType as a site would: it lists
 * the text properties of a content item from the host CMS stand-in.
 */
using System.ComponentModel;
using System.Globalization;
using EPiServer;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using ModelContextProtocol.Server;

namespace ExampleHost;

[McpServerToolType]
public static class ContentTools
{
    [McpServerTool(Name = "GetContentProperties"), Description("Lists the properties of a content item with their values.")]
    public static object GetContentProperties(string contentid, bool includeContent = false, string language = null)
    {
        var loader = ServiceLocator.Current.GetInstance<IContentLoader>();
        var content = loader.Get<IContent>(new ContentReference(contentid), string.IsNullOrEmpty(language) ? null : new CultureInfo(language));
        var properties = ((ContentData)content).Property
            .Where(p => p.Value is string or XhtmlString)
            .Select(p => new { name = p.Name, displayName = p.Name + " (tool)", value = includeContent ? p.Value?.ToString() : null });
        return new { properties = properties.Prepend(new { name = "Name", displayName = "Name (tool)", value = content.Name }).ToList() };
    }
}

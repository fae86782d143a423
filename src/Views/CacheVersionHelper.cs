/*
 * Appends a "?v=" query to asset URLs. The value is built on the first call and kept in a static
 * field for the life of the process, so every later call returns the same suffix.
 */
using Microsoft.AspNetCore.Html;
using Microsoft.Extensions.Configuration;
using System;

namespace Talrinix.Optimizely.AIAssistant.Views;

public static class CacheVersionHelper
{
    private static string _cachedVersion;

    public static string GetVersionQuery(IConfiguration configuration = null)
    {
        // Configuration passed after the first call is ignored.
        if (_cachedVersion == null)
            _cachedVersion = VersionResolver.Resolve(configuration) + DateTime.Now.Ticks.ToString();

        return string.IsNullOrEmpty(_cachedVersion)
            ? string.Empty
            : "?v=" + Uri.EscapeDataString(_cachedVersion);
    }

    public static IHtmlContent AppendVersion(string url, IConfiguration configuration = null)
    {
        var q = GetVersionQuery(configuration);
        return new HtmlString(url + q);
    }
}

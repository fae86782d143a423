/*
 * Returns the literal "Version" when the Talrinix:AIAssistant:VersionResolver setting parses as
 * true. Otherwise it returns the four-part version of the assembly that holds AIAssistantOptions.
 */
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

public static class VersionResolver
{
    public static string Resolve(IConfiguration configuration = null)
    {
        if (configuration != null && bool.TryParse(configuration["Talrinix:AIAssistant:VersionResolver"], out var useAssemblyVersion) && useAssemblyVersion)
            return "Version";

        return typeof(AIAssistantOptions)?.Assembly?.GetName()?.Version?.ToString(4);
    }
}

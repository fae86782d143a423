using System;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant
{
    /// <summary>
    /// Supplies the version segment used in client resource paths.
    /// </summary>
    public static class VersionResolver
    {
        /// <summary>
        /// Configuration is optional; without it the assembly version is always used.
        /// </summary>
        public static string Resolve(IConfiguration configuration = null)
        {
            // The VersionResolver setting "true" makes the fixed "Version" folder name be used in
            // place of the assembly version.
            if (configuration != null && bool.TryParse(configuration?["Talrinix:AIAssistant:VersionResolver"], out var useStatic) && useStatic)
                return "Version";
            return typeof(AssistantSettings)?.Assembly?.GetName()?.Version?.ToString(4);
        }
    }
}

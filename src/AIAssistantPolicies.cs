/*
 * Holds the authorization policy names that controllers pass to their Authorize attributes.
 */
namespace Talrinix.Optimizely.AIAssistant;

internal static class AIAssistantPolicies
{
    public const string AdminAccess = "AIAssistantAdminAccess";
    public const string SeoManagerAccess = "SEOManagerAccess";
    public const string MenuAccess = "AIAssistantMenuAccess";
}

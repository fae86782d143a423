namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Settings bound from the "Talrinix:AIAssistant" configuration section; AddAIAssistant's setup
/// action may override them.
/// </summary>
public class AIAssistantOptions
{
    public string ApiKey { get; set; }
    public string ApiKeyImage { get; set; }
    public string ServiceUrl { get; set; }
    public string ServiceUrlImage { get; set; }
    public string ProviderName { get; set; }
    public string ImageProviderName { get; set; }
    public string ImageModel { get; set; }
    public string AIVisionModel { get; set; }
    public string AccountName { get; set; }
    public string ImageStyle { get; set; }
    public string CustomJson { get; set; }
    public bool EnableSeoManager { get; set; }
    public bool EnableWcagChecker { get; set; }
    public bool EnableAIForSeoManager { get; set; }
    public string[] SEOManagerAccessRoles { get; set; }
    public string SignalRHubPath { get; set; } = "/talrinix-progresshub";
    public bool DisableImageUpload { get; set; }
    public string DefaultTinyMceImageWidth { get; set; }
    /// <summary>Names of the sites on which the assistant is switched off.</summary>
    public string[] DisabledSites { get; set; }
}

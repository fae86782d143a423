/*
 * Supplies assistant instructions straight from the Talrinix:AIAssistant:AssistantInstructions
 * configuration value, returned unchanged and null when the key is absent.
 */
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

public class AppsettingsAssistantInstructionsResolver : IAssistantInstructionsResolver
{
    private readonly IConfiguration configuration;

    public AppsettingsAssistantInstructionsResolver(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    public string GetInstructions()
    {
        return configuration["Talrinix:AIAssistant:AssistantInstructions"];
    }
}

using System.Globalization;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Reads a model per language from Talrinix:AIAssistant:Models:{language}, else the given default.
/// </summary>
public class DefaultAssistantModelResolver(IConfiguration configuration) : IAssistantModelsResolver
{
    public string GetModel(CultureInfo language, string defaultName) =>
        configuration[$"Talrinix:AIAssistant:Models:{language?.Name}"] ?? defaultName;

    public string GetModelForTranslations(CultureInfo toLanguage, CultureInfo fromLanguage = null, string defaultName = null) =>
        GetModel(toLanguage, defaultName);
}

/*
 * Contract that picks a model name per language, with an overload for translations that takes a
 * target and an optional source language.
 */
using EPiServer.Framework.Localization;
using System.Globalization;

namespace Talrinix.Optimizely.AIAssistant
{
    public interface IAssistantModelsResolver
    {
        string GetModel(CultureInfo language, string defaultName);
        string GetModelForTranslations(CultureInfo toLanguage, CultureInfo fromLanguage = null, string defaultName = null);
    }

}

/*
 * Contract that returns HTML for a content item, given optional target, property, language and
 * width hints.
 */
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant
{
    public interface IAITinyMceTemplateResolver
    {
        string GetHtml(ContentReference contentReference, string insertingToContentReference = null, string propname = null, string lang = null, int? width = 0);

    }
}

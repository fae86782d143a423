/*
 * Lists the SEO field kinds and declares a contract that maps a content CLR type to an
 * SeoFieldMapping.
 */
using System;

namespace Talrinix.Optimizely.AIAssistant
{
    public enum SeoFieldType
    {
        Title,
        Description,
        Keywords
    }
}

namespace Talrinix.Optimizely.AIAssistant.Services
{
    public interface ISeoFieldResolver
    {
        SeoFieldMapping Resolve(Type contentType);
    }
}

/*
 * Exposes the AIAssistant feature flags and role list from configuration, re-reading them on every
 * property access, and it is registered as transient, so each resolution gets a new instance. Each
 * flag is parsed with bool.TryParse, so a missing or unparsable value falls back to a default:
 * true for DisableShortcuts, EnableOnAllTextAreas, EnableOnAllInputs and AutoSuggest, and false
 * for MinimalMode.
 */
using EPiServer.ServiceLocation;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

[ServiceConfiguration(typeof(IAssistantSettings), Lifecycle = ServiceInstanceScope.Transient)]
public class AssistantSettings : IAssistantSettings
{
    private readonly IConfiguration _configuration;

    public AssistantSettings(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public virtual bool DisableShortcuts
    {
        get
        {
            // bool.TryParse ignores case, so "True" parses, but values such as "1" or "yes" fall
            // back to the default.
            if (!bool.TryParse(_configuration["Talrinix:AIAssistant:DisableShortcuts"], out var result))
            {
                result = true;
            }

            return result;
        }
    }
    public virtual bool EnableOnAllTextAreas
    {
        get
        {
            if (!bool.TryParse(_configuration["Talrinix:AIAssistant:EnableOnAllTextAreas"], out var result))
            {
                result = true;
            }

            return result;
        }
    }
    public virtual bool EnableOnAllInputs
    {
        get
        {
            if (!bool.TryParse(_configuration["Talrinix:AIAssistant:EnableOnAllInputs"], out var result))
            {
                result = true;
            }

            return result;
        }
    }
    public virtual bool AutoSuggest
    {
        get
        {
            if (!bool.TryParse(_configuration["Talrinix:AIAssistant:AutoSuggest"], out var result))
            {
                result = true;
            }

            return result;
        }
    }

    public virtual bool MinimalMode
    {
        get
        {
            if (!bool.TryParse(_configuration["Talrinix:AIAssistant:MinimalMode"], out var result))
            {
                result = false;
            }

            return result;
        }
    }

    public virtual string[] Roles
    {
        get
        {
            // A missing Roles section binds to null rather than an empty array.
            return _configuration.GetSection("Talrinix:AIAssistant:Roles").Get<string[]>();
        }
    }
}

/*
 * Read-only flags and a role list that describe how the assistant is configured.
 */
namespace Talrinix.Optimizely.AIAssistant;

public interface IAssistantSettings
{
    bool DisableShortcuts { get; }
    bool EnableOnAllTextAreas { get; }
    bool EnableOnAllInputs { get; }
    bool AutoSuggest { get; }
    bool MinimalMode { get; }
    string[] Roles { get; }
}

namespace Talrinix.Optimizely.AIAssistant.Personas;

/// <summary>Log category for the persona and tone shortcuts.</summary>
public class AIAssistantLogCategory
{
}

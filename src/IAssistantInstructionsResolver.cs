namespace Talrinix.Optimizely.AIAssistant;

/// <summary>Gives the instructions that go with each suggestion request.</summary>
public interface IAssistantInstructionsResolver
{
    string? GetInstructions();
}

namespace Talrinix.Optimizely.AIAssistant.Models;

/// <summary>
/// Names one instruction: its category (see InstructionCategories) and its name in that category.
/// </summary>
public sealed record InstructionKey(string Category, string Name)
{
    /// <summary>The instructions sent with every suggestion request.</summary>
    public static InstructionKey Default { get; } = new(InstructionCategories.General, "Default");

    public override string ToString() => $"{Category}.{Name}";
}

namespace Talrinix.Optimizely.AIAssistant.Attributes;

/// <summary>
/// Limits a tool method to a scope, and optionally places it in an optional tool pack.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class ToolScopeAttribute(ToolScope scope) : Attribute
{
    public ToolScope Scope { get; } = scope;
    public string? PackageId { get; set; }
}

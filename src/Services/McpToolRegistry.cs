namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>A tool class registered by the host, with the scope it was registered for.</summary>
public sealed record ToolTypeRegistration(Type Type, ToolScope Scope);

/// <summary>
/// Holds the tool classes that callers register through RegisterMcpToolType. Every change makes a
/// new list, so readers can tell a changed registry by reference.
/// </summary>
public static class McpToolRegistry
{
    private static readonly object _lock = new();
    private static IReadOnlyList<ToolTypeRegistration> _registrations = Array.Empty<ToolTypeRegistration>();

    public static void RegisterToolType(Type type, ToolScope scope = ToolScope.All)
    {
        ArgumentNullException.ThrowIfNull(type);
        lock (_lock)
        {
            _registrations = _registrations.Where(r => r.Type != type).Append(new ToolTypeRegistration(type, scope)).ToList();
        }
    }

    public static IReadOnlyList<ToolTypeRegistration> GetRegisteredToolTypes()
    {
        lock (_lock)
        {
            return _registrations;
        }
    }
}

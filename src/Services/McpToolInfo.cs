using System.Reflection;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>A parameter of a tool method, with its default when it is optional.</summary>
public sealed record McpToolParam(string Name, Type Type, bool HasDefault, object? DefaultValue);

/// <summary>A tool method found by McpToolScanner.</summary>
public sealed record McpToolInfo(string Name, string? Description, MethodInfo Method, Type DeclaringType,
    IReadOnlyList<McpToolParam> Parameters, bool IsTaskLike, ToolScope Scope, string? PackageId);

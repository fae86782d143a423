using System.Globalization;
using System.Text.Json;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Calls a scanned tool method with arguments matched by parameter name, ignoring case. Missing
/// arguments take the parameter's default; task results are awaited and unwrapped.
/// </summary>
internal static class McpToolInvoker
{
    public static object? Invoke(McpToolInfo tool, IDictionary<string, object> arguments)
    {
        var args = new Dictionary<string, object>(arguments, StringComparer.OrdinalIgnoreCase);
        var values = tool.Parameters.Select(p =>
        {
            if (args.TryGetValue(p.Name, out var value))
            {
                return ConvertArgument(value, p.Type);
            }
            if (p.HasDefault)
            {
                return p.DefaultValue;
            }
            throw new ArgumentException($"Missing argument '{p.Name}' for tool '{tool.Name}'");
        }).ToArray();

        var result = tool.Method.Invoke(null, values);
        if (!tool.IsTaskLike || result == null)
        {
            return result;
        }

        // ValueTask is turned into a Task first, then the Result property is read if there is one.
        var task = result as Task ?? (Task)result.GetType().GetMethod("AsTask")!.Invoke(result, null)!;
        task.GetAwaiter().GetResult();
        return task.GetType().IsGenericType ? task.GetType().GetProperty("Result")!.GetValue(task) : null;
    }

    private static object? ConvertArgument(object? value, Type type)
    {
        if (value == null || type.IsInstanceOfType(value))
        {
            return value;
        }
        var target = Nullable.GetUnderlyingType(type) ?? type;
        if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) && !target.IsEnum)
        {
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }
        return JsonSerializer.Deserialize(JsonSerializer.Serialize(value), type);
    }
}

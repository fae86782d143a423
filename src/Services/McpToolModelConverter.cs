using Talrinix.Optimizely.AIAssistant.Models;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>Turns scanned tools into the Tool models that are handed to the AI service.</summary>
internal static class McpToolModelConverter
{
    public static IEnumerable<Tool> ConvertToolsToModels(IEnumerable<McpToolInfo> tools, bool excludeRequestModelParameters = true)
    {
        return tools.Select(tool =>
        {
            // Parameters that take the editor's RequestModel are filled at run time, not by the AI.
            var parameters = tool.Parameters
                .Where(p => !excludeRequestModelParameters || !typeof(RequestModel).IsAssignableFrom(p.Type))
                .ToList();
            return new Tool
            {
                Name = tool.Name,
                Description = tool.Description,
                PackageId = tool.PackageId,
                Parameters = parameters.ToDictionary(p => p.Name, p => (Nullable.GetUnderlyingType(p.Type) ?? p.Type).Name),
                Required = parameters.Where(p => !p.HasDefault).Select(p => p.Name).ToList()
            };
        });
    }
}

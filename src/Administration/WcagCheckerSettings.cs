/*
 * Turns a configuration section into a JSON object string for the accessibility checker. Only four
 * top-level keys are copied, under fixed camel-case names. ReadValue converts each value
 * recursively: numeric-keyed children become arrays, other parents become objects, and leaves
 * become booleans, parsed JSON or strings.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant.Administration;

internal static class WcagCheckerSettings
{
    internal static string ToJson(IConfigurationSection section)
    {
        JsonObject result = new();

        foreach (IConfigurationSection child in section.GetChildren())
        {
            // Top-level keys match in any case. For example, "RunOptions" lowercases to
            // "runoptions" and is written as "runOptions". Unknown keys are dropped.
            string destination = child.Key.ToLowerInvariant() switch
            {
                "context" => "context",
                "runoptions" => "runOptions",
                "configure" => "configure",
                "headingstructure" => "headingStructure",
                _ => null
            };

            if (destination != null)
            {
                result[destination] = ReadValue(child);
            }
        }

        return result.ToJsonString();
    }

    private static JsonNode ReadValue(IConfigurationSection section)
    {
        IConfigurationSection[] children = section.GetChildren().ToArray();

        if (children.Length > 0)
        {
            // Configuration keys list items as 0, 1, 2, so all-numeric child keys mark an array.
            if (children.All(child => int.TryParse(child.Key, out _)))
            {
                return new JsonArray(children.Select(ReadValue).ToArray());
            }

            JsonObject obj = new();
            foreach (IConfigurationSection child in children)
            {
                // Nested keys keep their configured case.
                obj[child.Key] = ReadValue(child);
            }

            return obj;
        }

        string value = section.Value;

        // An empty leaf under these exact, case-sensitive names becomes [] instead of null or "".
        if (string.IsNullOrEmpty(value)
            && section.Key is "include" or "exclude" or "resultTypes" or "allowedOrigins")
        {
            return new JsonArray();
        }

        // Case is ignored, so "True" becomes JSON true.
        if (bool.TryParse(value, out bool boolean))
        {
            return JsonValue.Create(boolean);
        }

        if (!string.IsNullOrEmpty(value))
        {
            // For example, "5" becomes the number 5. Text that is not valid JSON throws and falls
            // through to a plain string.
            try
            {
                return JsonNode.Parse(value);
            }
            catch (JsonException)
            {
            }
        }

        return JsonValue.Create(value);
    }
}

/*
 * Contract for a property converter. CanHandle tests a reflected property, and the other members
 * give instructions and a schema string and convert values between JsonElement and CLR objects.
 */
using System;
using System.Reflection;
using System.Text.Json;

namespace Talrinix.Optimizely.AIAssistant.Converters;

public interface IPropertyJsonConverter
{
    Type ClrType { get; }

    bool CanHandle(PropertyInfo propertyInfo);

    string GetInstructions(PropertyInfo propertyInfo);

    string GetJsonSchema(PropertyInfo propertyInfo);

    object Convert(JsonElement json, PropertyInfo propertyInfo);

    JsonElement ConvertValueToJson(object value, JsonSerializerOptions options);
}

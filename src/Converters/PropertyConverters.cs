/*
 * The registry picks the first registered converter that can handle a property. Each converter
 * turns a property's value to and from JSON for one kind of property.
 */
using System.Reflection;
using System.Text.Json;
using EPiServer.Core;

namespace Talrinix.Optimizely.AIAssistant.Converters;

/// <summary>
/// The first converter in the injected sequence whose CanHandle returns true wins, so a broad
/// converter placed before a narrower one hides it. When none matches, Resolve returns null.
/// </summary>
public class PropertyConverterRegistry(IEnumerable<IPropertyJsonConverter> converters) : IPropertyConverterRegistry
{
    public IPropertyJsonConverter Resolve(PropertyInfo propertyInfo) => converters.FirstOrDefault(c => c.CanHandle(propertyInfo));
}

/// <summary>Converts by plain JSON serialization of the CLR type.</summary>
public abstract class JsonPropertyConverter<T> : IPropertyJsonConverter
{
    public Type ClrType => typeof(T);
    /// <summary>
    /// Matches any property whose declared type T accepts, including derived and implementing
    /// types; for example a List&lt;string&gt; property is assignable to IList&lt;string&gt; and so
    /// matches StringListConverter.
    /// </summary>
    public virtual bool CanHandle(PropertyInfo propertyInfo) => typeof(T).IsAssignableFrom(propertyInfo.PropertyType);
    public abstract string GetInstructions(PropertyInfo propertyInfo);
    public abstract string GetJsonSchema(PropertyInfo propertyInfo);
    /// <summary>
    /// Deserializes to the property's own declared type, not to T, so the result has the exact type
    /// the property setter expects.
    /// </summary>
    public virtual object Convert(JsonElement json, PropertyInfo propertyInfo) => json.Deserialize(propertyInfo.PropertyType);
    public virtual JsonElement ConvertValueToJson(object value, JsonSerializerOptions options) => JsonSerializer.SerializeToElement(value, options);
}

public class StringListConverter : JsonPropertyConverter<IList<string>>
{
    public override string GetInstructions(PropertyInfo propertyInfo) => $"{propertyInfo.Name} is a list of texts.";
    public override string GetJsonSchema(PropertyInfo propertyInfo) => "{\"type\":\"array\",\"items\":{\"type\":\"string\"}}";
    /// <summary>
    /// Always produces a List&lt;string&gt;, whatever collection type the property declares.
    /// </summary>
    public override object Convert(JsonElement json, PropertyInfo propertyInfo) => json.Deserialize<List<string>>();
}

/// <summary>
/// As a JsonPropertyConverter&lt;string&gt;, it matches every string property, whether or not the
/// property is localized.
/// </summary>
public class LocalizedStringConverter : JsonPropertyConverter<string>
{
    public override string GetInstructions(PropertyInfo propertyInfo) => $"{propertyInfo.Name} is a text in the content's language.";
    public override string GetJsonSchema(PropertyInfo propertyInfo) => "{\"type\":\"string\"}";
}

/// <summary>A content area as the list of the content ids it holds.</summary>
public class DefaultContentAreaConverter : JsonPropertyConverter<ContentArea>
{
    public override string GetInstructions(PropertyInfo propertyInfo) => $"{propertyInfo.Name} is a list of content ids.";
    public override string GetJsonSchema(PropertyInfo propertyInfo) => "{\"type\":\"array\",\"items\":{\"type\":\"integer\"}}";

    public override object Convert(JsonElement json, PropertyInfo propertyInfo)
    {
        var area = new ContentArea();
        // A JSON null deserializes to a null array, which ?? [] turns into an empty area; for
        // example [12, 40] gives two items with content ids 12 and 40, in that order.
        foreach (var id in json.Deserialize<int[]>() ?? [])
        {
            area.Items.Add(new ContentAreaItem { ContentLink = new ContentReference(id) });
        }
        return area;
    }

    /// <summary>
    /// Writes only each item's content id; a null area gives an empty JSON array rather than null.
    /// </summary>
    public override JsonElement ConvertValueToJson(object value, JsonSerializerOptions options) =>
        JsonSerializer.SerializeToElement(((ContentArea)value)?.Items.Select(i => i.ContentLink.ID) ?? [], options);
}

/// <summary>Category lists as the list of category ids.</summary>
public class DefaultCategoryListConverter : JsonPropertyConverter<IEnumerable<int>>
{
    /// <summary>
    /// Matches a type by its simple name CategoryList without referencing that type, or else any
    /// property assignable to IEnumerable&lt;int&gt;.
    /// </summary>
    public override bool CanHandle(PropertyInfo propertyInfo) => propertyInfo.PropertyType.Name == "CategoryList" || base.CanHandle(propertyInfo);
    public override string GetInstructions(PropertyInfo propertyInfo) => $"{propertyInfo.Name} is a list of category ids.";
    public override string GetJsonSchema(PropertyInfo propertyInfo) => "{\"type\":\"array\",\"items\":{\"type\":\"integer\"}}";
}

/// <summary>A local block as a JSON object of its properties.</summary>
public class TempBlockConverter : JsonPropertyConverter<BlockData>
{
    public override string GetInstructions(PropertyInfo propertyInfo) => $"{propertyInfo.Name} is an object with the block's properties.";
    public override string GetJsonSchema(PropertyInfo propertyInfo) => "{\"type\":\"object\"}";
    /// <summary>
    /// Serializes the block's own public non-indexer properties by name, leaving out those declared
    /// directly on BlockData; a null value short-circuits the chain and is written as JSON null.
    /// </summary>
    public override JsonElement ConvertValueToJson(object value, JsonSerializerOptions options) =>
        JsonSerializer.SerializeToElement(value?.GetType().GetProperties().Where(p => p.DeclaringType != typeof(BlockData) && p.GetIndexParameters().Length == 0)
            .ToDictionary(p => p.Name, p => p.GetValue(value)), options);
}

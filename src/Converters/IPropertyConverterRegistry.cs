/*
 * Contract that picks a JSON converter for a reflected property.
 */
using System.Reflection;

namespace Talrinix.Optimizely.AIAssistant.Converters;

public interface IPropertyConverterRegistry
{
    IPropertyJsonConverter Resolve(PropertyInfo propertyInfo);
}

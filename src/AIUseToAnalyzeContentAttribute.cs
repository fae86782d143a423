using System;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Talrinix.Optimizely.AIAssistant;

///<summary>
/// AIUseToAnalyzeContent is used to define what properties to use when analyzing the content.
/// If no properties are defined, all properties will be used.
///</summary>
[AttributeUsage(AttributeTargets.Property)]
public class AIUseToAnalyzeContentAttribute : Attribute
{
}

using System;
using System.ComponentModel;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// AIAssistantUI will add a AI icon in your editmode and you can prompt to handle the content
/// </summary>
[AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
public class AIAssistantAttribute : Attribute
{
    /// <summary>
    /// Nullable backing fields show whether the attribute set the value or left it at its default;
    /// callers read that through the Is...Set properties.
    /// </summary>
    private bool? _minimalMode = null;
    private bool? _autoSuggest = null;

    /// <summary>
    /// The model to use
    /// </summary>
    [Description("The model to use => https://platform.openai.com/docs/models or the deployment model name in Azure")]
    public string Model { get; set; }
    /// <summary>
    /// The image model to use
    /// </summary>
    [Description("The model Dall-e to use => https://platform.openai.com/docs/models/dall-e")]
    public string ImageModel { get; set; }
    /// <summary>
    /// It's designed to set the behavior of the assistant. You might use the message to specify a role or provide some context for the assistant.
    /// </summary>
    [Description("It's designed to set the behavior of the assistant. You might use the message to specify a role or provide some context for the assistant.")]
    public string AssistantInstructions { get; set; }
    /// <summary>
    /// Disable Shortcuts on this property (TinyMCE)
    /// </summary>
    [Description("Disable and hide Shortcuts on this property")]
    public bool ShortcutsDisabled { get; set; } = false;
    /// <summary>
    /// Minimal mode
    /// </summary>
    [Description("Hide the AI Assistant UI, activated with a button click")]
    public bool MinimalMode
    {
        // Unset reads as false; IsMinimalModeSet tells an explicit false apart from unset.
        get { return _minimalMode ?? false; }
        set     // value has type bool (value is a reserved variable)
        {
            _minimalMode = value;
        } 
    }
    /// <summary>
    /// True only after the setter has run, even if it was given false.
    /// </summary>
    public bool IsMinimalModeSet
    {
        get { return _minimalMode != null; }
    }
    /// <summary>
    /// Auto suggest
    /// </summary>
    [Description("Disable the auto suggest functionality")]
    public bool AutoSuggest
    {
        // Unset reads as true, so auto suggest is on unless the attribute sets it to false.
        get { return _autoSuggest ?? true; }
        set     // value has type bool (value is a reserved variable)
        {
            _autoSuggest = value;
        } 
    }
    /// <summary>
    /// Lets callers choose another source for the value when the attribute left it unset.
    /// </summary>
    public bool IsAutoSuggestSet
    {
        get { return _autoSuggest != null; }
    }
    /// <summary>
    /// Set and order your shortcuts on this property
    /// </summary>
    [Description("Add your custom shortcuts order")]
    public object[] Shortcuts { get; set; }
    /// <summary>
    /// Only this roles will have the AI functionalities
    /// </summary>
    [Description("Only this roles will have the AI functionalities")]
    public string[] Roles { get; set; }
    /// <summary>
    /// Additional querystring appended to imageurl into XHtmlString (TinyMCE)
    /// </summary>
    [Description("Additional querystring appended to imageurl into XHtmlString (TinyMCE) eg width=100&height=300&format=webp&quality=75")]
    public string QueryParameters { get; set; }
    /// <summary>
    /// Default Imagewidth added to attribute width on img-tag into XHtmlString (TinyMCE)
    /// </summary>
    [Description("Default Imagewidth added to attribute width on img-tag into XHtmlString (TinyMCE)")]
    public int ImageWidth { get; set; }
    /// <summary>
    /// The style of the generated images. Must be one of vivid or natural.Vivid causes the model to lean towards generating hyper-real and dramatic images.
    /// Natural causes the model to produce more natural, less hyper-real looking images. This param is only supported for dall-e-3.
    /// </summary>
    [Description("The style of the generated images. Must be one of vivid or natural. Vivid causes the model to lean towards generating hyper-real and dramatic images. Natural causes the model" +
        " to produce more natural, less hyper-real looking images. This param is only supported for dall-e-3.")]
    public string ImageGenerationStyle { get; set; }

    /// <summary>
    /// Range and default of size to generate image in
    /// </summary>
    [Description("ImageSize to generate Image in, dall-e-3: 1024x1024, 1024x1792 or 1792x1024 - dall-e-2: 256x256, 512x512 or 1024x1024")]
    public string ImageGenerationSize { get; set; } = "1024x1024";
}

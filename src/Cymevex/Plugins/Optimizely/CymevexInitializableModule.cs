/*
 * Runs at site startup, after the platform's initialization module, and reads two boolean settings
 * from configuration. When EnableOnAllTextAreas parses as true, every string property with the
 * textarea UI hint gets the AI textarea descriptor as its default. When EnableOnAllInputs parses
 * as true, strings with an empty UI hint get the AI input descriptor. Missing or unparsable values
 * leave the registry untouched.
 */
using Talrinix.Optimizely.AIAssistant;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Web;
using Microsoft.Extensions.Configuration;

namespace Cymevex.Plugins.Optimizely
{
    [InitializableModule]
    [ModuleDependency(typeof(InitializationModule))]
    public class CymevexInitializableModule : IInitializableModule
    {
        public void Initialize(InitializationEngine context)
        {
            var configuration = ServiceLocator.Current.GetInstance<IConfiguration>();

            // set true in appsettings to set for all textareas
            if (bool.TryParse(configuration["Talrinix:AIAssistant:EnableOnAllTextAreas"], out var onAllTextAreas) && onAllTextAreas) {
                var registry = ServiceLocator.Current.GetInstance<MetadataHandlerRegistry>();
                registry.RegisterMetadataHandler(typeof(string), new OverrideStringTextAreaEditorDescriptor(), "textarea", EPiServer.Shell.ObjectEditing.EditorDescriptors.EditorDescriptorBehavior.OverrideDefault);
            }
            // set true in appsettings to set for all strings
            if (bool.TryParse(configuration["Talrinix:AIAssistant:EnableOnAllInputs"], out var onAllInputs) && onAllInputs) {
                var registry = ServiceLocator.Current.GetInstance<MetadataHandlerRegistry>();
                registry.RegisterMetadataHandler(typeof(string), new OverrideStringInputEditorDescriptor(), "", EPiServer.Shell.ObjectEditing.EditorDescriptors.EditorDescriptorBehavior.OverrideDefault);
            }

        }

        public void Uninitialize(InitializationEngine context)
        {
        }
    }
}

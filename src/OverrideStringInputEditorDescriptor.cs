/*
 * Editor descriptor that the startup module registers for strings with no UI hint. It shows the AI
 * assistant widget as a single-line input when EditorDescriptorHelper.ModifyMetadata returns true,
 * and the standard validation text box otherwise. Settings and configuration come from the service
 * locator on each call, and the base string descriptor runs last.
 */
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.Shell.ObjectEditing;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

public class OverrideStringInputEditorDescriptor : StringEditorDescriptor
{
    public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        var attributesList = attributes.ToList();

        IAssistantSettings settings = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IAssistantSettings>();
        var configuration = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IConfiguration>();

        if (EditorDescriptorHelper.ModifyMetadata(settings, metadata, attributesList, configuration))
        {
            ClientEditingClass = "aiassistant/editors/AiValidationTextarea";
            metadata.EditorConfiguration["inputtype"] = "input";
        }
        else {
            ClientEditingClass = "dijit/form/ValidationTextBox";
        }
        base.ModifyMetadata(metadata, attributesList);     
    }
}

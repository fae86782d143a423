/*
 * Editor descriptor that the startup module registers as the default for the textarea UI hint when
 * its setting is on. When EditorDescriptorHelper.ModifyMetadata returns true it selects the AI
 * assistant widget with inputtype textarea. Otherwise it selects the platform's validation
 * textarea, and in both cases the base string descriptor runs afterwards.
 */
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.Shell.ObjectEditing;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

public class OverrideStringTextAreaEditorDescriptor : StringEditorDescriptor
{
    public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        var attributesList = attributes.ToList();

        IAssistantSettings settings = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IAssistantSettings>();
        var configuration = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IConfiguration>();

        if (EditorDescriptorHelper.ModifyMetadata(settings, metadata, attributesList, configuration))
        {
            ClientEditingClass = "aiassistant/editors/AiValidationTextarea";
            metadata.EditorConfiguration["inputtype"] = "textarea";
        }
        else {
            ClientEditingClass = "epi/shell/widget/ValidationTextarea";
        }
        base.ModifyMetadata(metadata, attributesList);     
    }
}

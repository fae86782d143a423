/*
 * Registers two string editors, chosen by the AI textarea and AI input UI hints, that switch to
 * the AI assistant client widget when EditorDescriptorHelper.ModifyMetadata returns true. Each
 * call fetches settings and configuration from the service locator, sets the client class and an
 * inputtype value, then runs the base descriptor. On false they fall back to the standard textarea
 * or text box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

[EditorDescriptorRegistration(TargetType = typeof(string), UIHint = AIHint.Textarea)]
public class AIStringTextAreaEditorDescriptor : StringEditorDescriptor
{
    public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        var attributesList = attributes.ToList();
        IAssistantSettings settings = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IAssistantSettings>();
        var configuration = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IConfiguration>();

        // ClientEditingClass must be chosen before base.ModifyMetadata runs, since the base call
        // applies it to the metadata.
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

[EditorDescriptorRegistration(TargetType = typeof(string), UIHint = AIHint.Input)]
public class AIStringInputEditorDescriptor : StringEditorDescriptor
{
    public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
    {
        var attributesList = attributes.ToList();
        IAssistantSettings settings = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IAssistantSettings>();
        var configuration = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IConfiguration>();

        // Both descriptors share one AI client widget and differ only in the inputtype value and
        // the fallback widget.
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

/*
 * Chooses the client editor for a string property: if the shared helper accepts the metadata and
 * attributes, using assistant settings and configuration from the service locator, the validation
 * textarea is used; otherwise the content-editable editor is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors;
using EPiServer.ServiceLocation;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Not registered for a UI hint: AIStringTextAreaEditorDescriptor owns the "ai-textarea" slot.
/// </summary>
public class AIStringEditorDescriptor : StringEditorDescriptor
{
	public override void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
	{
		// The attributes are materialised once so the helper and the base call get the same list.
		var allAttributes = attributes.ToList();

		if (EditorDescriptorHelper.ModifyMetadata(ServiceLocator.Current.GetInstance<IAssistantSettings>(), metadata, allAttributes, ServiceLocator.Current.GetInstance<Microsoft.Extensions.Configuration.IConfiguration>()))
		{
			ClientEditingClass = "aiassistant/editors/AiValidationTextarea";
		}
		else
		{
			ClientEditingClass = "epi-cms/contentediting/editors/ContentEditableEditor";
		}

		// ClientEditingClass is set before this call so that the base applies the chosen editor.
		base.ModifyMetadata(metadata, allAttributes);
	}
}

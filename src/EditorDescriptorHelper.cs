/*
 * Decides whether a property is edited with the AI assistant and, if so, fills its
 * ExtendedMetadata.EditorConfiguration with the values the client editor reads. ModifyMetadata
 * checks three gates in order: the property must be enabled, the user must pass the role check,
 * and the configuration must be written without error. Per-property values come from the first
 * AIAssistantAttribute through ConfigurationRetrieve. When no attribute is present, they fall back
 * to IAssistantSettings.
 */
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.Security;
using EPiServer.Shell;
using EPiServer.Shell.ObjectEditing;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;

namespace Talrinix.Optimizely.AIAssistant
{
    public static class EditorDescriptorHelper
    {
        /// <summary>
        /// Returns false when the property is not enabled, when the user fails the role check, or
        /// when an ArgumentException occurs while writing. In that last case, keys written before
        /// the exception stay in EditorConfiguration.
        /// </summary>
        public static bool ModifyMetadata(IAssistantSettings settings, ExtendedMetadata metadata, IEnumerable<Attribute> attributes, IConfiguration configuration)
        {
            var attributesList = attributes.ToList();

            // With EnableOnAllTextAreas off, a property qualifies only through an
            // AIAssistantAttribute or a UIHint starting with "ai-". For example, a UIHint of
            // "ai-xhtml" qualifies and "xhtml" does not.
            if (!settings.EnableOnAllTextAreas && !attributesList.OfType<AIAssistantAttribute>().Any())
            {
                if (!attributes.OfType<UIHintAttribute>().Any(a => a.UIHint.StartsWith("ai-")))
                {
                    return false;
                }
            }

            // This is null when the property qualified only through the global setting or a
            // UIHint, so the role check and shortcuts then rely on global values alone.
            AIAssistantAttribute? foundAIAssistantAttribute = attributesList.OfType<AIAssistantAttribute>().FirstOrDefault();

            if (!IsUserInRole(settings?.Roles, foundAIAssistantAttribute?.Roles))
            {
                return false;
            }

            bool result;

            try
            {
                // When an attribute exists, its ShortcutsDisabled always wins, because
                // ConfigurationRetrieve returns a non-null string and the settings default is then
                // ignored. The comparison is with "True" because bool.ToString yields "True" or
                // "False".
                var shortcutsDisabled = (GetConfiguration(attributesList, p => p.ShortcutsDisabled.ToString(), settings.DisableShortcuts.ToString())?.ToString() ?? "") == "True";

                var shortcutsStr = string.Empty;

                if (!shortcutsDisabled)
                {
                    // The parent model is the content being edited; when the language comes back
                    // null, "en" is used for the shortcut culture.
                    var content = metadata.Parent.Model as IContent;

                    var curLang = HelperService.GetLanguage(content);

                    shortcutsStr = HelperService.GetShortcutsString(foundAIAssistantAttribute, new CultureInfo(curLang ?? "en"));
                }

                var pluginVersion = VersionResolver.Resolve(configuration);
                // Only the exact configuration string "True" disables upload; any other value, or
                // a missing key, leaves upload enabled.
                metadata.EditorConfiguration["plugindisableupload"] = configuration["Talrinix:AIAssistant:DisableImageUpload"] == "True";

                var extAssemblyPath = Paths.ToResource(typeof(EditorDescriptorHelper), string.Empty);
                // Versioned resource path: with module path P and version V, pluginpath becomes P
                // + V + "/", and the icon path below is built on top of it.
                metadata.EditorConfiguration["pluginpath"] = extAssemblyPath + pluginVersion + "/";
                metadata.EditorConfiguration["pluginversion"] = pluginVersion;
                metadata.EditorConfiguration["pluginmodulepath"] = extAssemblyPath;
                metadata.EditorConfiguration["propname"] = metadata.PropertyName;
                metadata.EditorConfiguration["pluginiconpath"] = metadata.EditorConfiguration["pluginpath"]?.ToString() + "ClientResources/editors/templates/icons/favicon.ico";
                // A new GUID is generated on every metadata build, so each editor instance gets
                // its own id.
                metadata.EditorConfiguration["correlationid"] = Guid.NewGuid();
                metadata.EditorConfiguration["shortcuts"] = shortcutsStr;

                // These helpers use Add rather than the indexer, so a key that is already present
                // raises ArgumentException, which the catch below turns into a false result.
                SetAutoSuggestValue(metadata, attributesList, settings);
                SetMinimalModeValue(metadata, attributesList, settings);
                result = true;
            }
            catch (ArgumentException ex)
            {
                LogManager.GetLogger().Error("Is AIAssistant really configured? " + ex.Message, ex);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// With no roles configured anywhere, this returns true. A non-empty global list passes if
        /// the user is in any of its roles. A non-empty attribute list then replaces that result.
        /// For example, with global ["WebAdmins"] and attribute ["AIEditors"], a user only in
        /// WebAdmins gets false.
        /// </summary>
        internal static bool IsUserInRole(string[] globalRoles, string[]? attributeRoles)
        {
            var canShow = true;

            if (globalRoles != null && globalRoles.Any())
            {
                foreach (var role in globalRoles)
                {
                    if (PrincipalAccessor.Current.IsInRole(role))
                    {
                        canShow = true;
                        break;
                    }
                    else
                    {
                        canShow = false;
                    }
                }
            }

            if (attributeRoles != null && attributeRoles.Any())
            {
                foreach (var role in attributeRoles)
                {
                    if (PrincipalAccessor.Current.IsInRole(role))
                    {
                        canShow = true;
                        break;
                    }
                    else
                    {
                        canShow = false;
                    }
                }
            }

            return canShow;
        }

        private static void SetAutoSuggestValue(ExtendedMetadata metadata, List<Attribute> attributesList, IAssistantSettings settings)
        {
            // IsAutoSuggestSet tells an explicitly set attribute value apart from its default.
            // With no attribute the lookup yields null, then "", then false, so
            // settings.AutoSuggest is used.
            var isAutoSuggestSet = (ConfigurationRetrieve(attributesList, p => p.IsAutoSuggestSet.ToString())?.ToString() ?? "") == "True";

            if (isAutoSuggestSet)
            {
                var autoSuggest = (ConfigurationRetrieve(attributesList, p => p.AutoSuggest.ToString())?.ToString() ?? "") == "True";
                metadata.EditorConfiguration.Add("autosuggest", autoSuggest.ToString() ?? "");
            }
            else
            {
                metadata.EditorConfiguration.Add("autosuggest", settings.AutoSuggest.ToString());
            }
        }

        private static void SetMinimalModeValue(ExtendedMetadata metadata, List<Attribute> attributesList, IAssistantSettings settings)
        {
            // Same pattern as auto-suggest: the attribute's MinimalMode applies only when
            // IsMinimalModeSet is true; otherwise the global setting applies.
            var isMinimalModeSet = (ConfigurationRetrieve(attributesList, p => p.IsMinimalModeSet.ToString())?.ToString() ?? "") == "True";

            if (isMinimalModeSet)
            {
                var minimalMode = (ConfigurationRetrieve(attributesList, p => p.MinimalMode.ToString())?.ToString() ?? "") == "True";
                metadata.EditorConfiguration.Add("minimalmode", minimalMode.ToString() ?? "");
            }
            else
            {
                metadata.EditorConfiguration.Add("minimalmode", settings.MinimalMode.ToString());
            }
        }

        /// <summary>
        /// Matches by the full name of each shortcut's runtime type and returns the first match, or
        /// null when none matches.
        /// </summary>
        private static IPromptShortcut? GetShortcut(Type? type, IEnumerable<IPromptShortcut> allShortcuts)
        {
            foreach (var shortcut in allShortcuts)
            {
                if (type!.FullName == shortcut.GetType().FullName)
                {
                    return shortcut;
                }
            }
            return null;
        }

        /// <summary>
        /// The default is used only when no AIAssistantAttribute exists, since the selector's
        /// result is otherwise returned.
        /// </summary>
        private static object GetConfiguration(IEnumerable<Attribute> attributes, Func<AIAssistantAttribute, object> selector, string defaultValue)
        {
            var value = ConfigurationRetrieve(attributes, selector);
            return value ?? defaultValue;
        }

        /// <summary>
        /// Applies the selector to the first AIAssistantAttribute only; returns null when the list
        /// has none.
        /// </summary>
        public static object? ConfigurationRetrieve(IEnumerable<Attribute> attributes, Func<AIAssistantAttribute, object> selector)
        {
            return attributes.OfType<AIAssistantAttribute>().Select(selector).FirstOrDefault();
        }

        public static object[]? GetConfigurationArr(IEnumerable<Attribute> attributes, Func<AIAssistantAttribute, object[]> selector)
        {
            return attributes.OfType<AIAssistantAttribute>().Select(selector).FirstOrDefault();
        }
    }
}

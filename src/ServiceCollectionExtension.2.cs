using Talrinix.Optimizely.AIAssistant;
using Talrinix.Optimizely.AIAssistant.Personas;
using Talrinix.Optimizely.AIAssistant.Shortcuts;
using EPiServer.Cms.TinyMce.Core;
using EPiServer.Core;
using EPiServer.Framework;
using EPiServer.Logging;
using EPiServer.Shell;
using EPiServer.Shell.Modules;
using EPiServer.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using EPiServer.ServiceLocation;
using Talrinix.Optimizely.AIAssistant.Services;
using System.Globalization;
// ReSharper disable UnusedType.Global

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Provides an extension method for IServiceCollection to register AIAssistant services and configurations.
/// </summary>
public static class ServiceCollectionExtension
{
    /// <summary>
    /// Registers AIAssistant services, AITinyMceTemplateResolver, PageIdPlaceholderResolver, and various prompt shortcuts for the AI Assistant.
    /// </summary>
    /// <param name="services">The IServiceCollection instance to extend.</param>
    public static void AddAIAssistant(this IServiceCollection services)
    {
        // Logger is created before the service provider is built, so it cannot come from
        // dependency injection here.
        var logger = LogManager.GetLogger(); // Initialize logger using Optimizely's logging mechanism.

        // Configures the plugin to the Optimizely CMS ModuleProtectionOptions.
        services.Configure<ProtectedModuleOptions>(
            pm =>
            {
                // The name check keeps the module from being added twice when AddAIAssistant is
                // called more than once or the module is already declared elsewhere.
                if (!pm.Items.Any(i => i.Name.Equals("Talrinix.Optimizely.AIAssistant", StringComparison.OrdinalIgnoreCase)))
                {
                    // ResourcePath keeps the {rootpath} and {modulename} tokens for the CMS shell
                    // to expand.
                    pm.Items.Add(new ModuleDetails
                    {
                        Name = "Talrinix.Optimizely.AIAssistant",
                        ResourcePath = "{rootpath}{modulename}"
                    });
                }

            });

        // Register TokenService as a singleton for dependency injection (Mcp token service)
        services.AddSingleton<TokenService>();
        
        // Register instructions resolver and templates
        services.AddSingleton<IAssistantInstructionsResolver, PropertyAssistantInstructionsResolver>();
        // Singletons live for the app's lifetime, so these resolvers must not hold per-request
        // state.
        services.AddSingleton<IAITinyMceTemplateResolver, AITinyMceTemplateResolver>();

        // Register the placeholder resolvers as transient.
        services.AddTransient<IPlaceholderResolver, PageIdPlaceholderResolver>();
        // Several IPlaceholderResolver registrations are kept side by side; consumers receive all
        // of them as an enumerable.
        services.AddTransient<IPlaceholderResolver, ThisPlaceholderResolver>();

        // Registration order does not set menu order; each shortcut's SortOrder does. Every
        // shortcut is a singleton, so state written on it, such as EmptyMessage, is shared across
        // requests.
        services.AddSingleton<IPromptShortcut, SuggestPromptShortcut>();
        services.AddSingleton<IPromptShortcut, SummarizeShortPromptShortcut>();
        services.AddSingleton<IPromptShortcut, CheckSpellingPromptShortcut>();
        services.AddSingleton<IPromptShortcut, SummarizePromptShortcut>();
        services.AddSingleton<IPromptShortcut, TranslatePromptShortcut>();
        services.AddSingleton<IPromptShortcut, ShortenPromptShortcut>();
        services.AddSingleton<IPromptShortcut, ElaboratePromptShortcut>();
        services.AddSingleton<IPromptShortcut, ChangeTonePromptShortcut>();
        services.AddSingleton<IPromptShortcut, HumorPromptShortcut>();
        services.AddSingleton<IPromptShortcut, EmpatheticPromptShortcut>();
        services.AddSingleton<IPromptShortcut, ConfidentPromptShortcut>();
        services.AddSingleton<IPromptShortcut, OptimisticPromptShortcut>();
        services.AddSingleton<IPromptShortcut, FormalPromptShortcut>();
        services.AddSingleton<IPromptShortcut, InFormalPromptShortcut>();
        services.AddSingleton<IPromptShortcut, PassionatePromptShortcut>();
        services.AddSingleton<IPromptShortcut, SimplisticPromptShortcut>();
        services.AddSingleton<IPromptShortcut, SeriousPromptShortcut>();
        services.AddSingleton<IPromptShortcut, SalesPromptShortcut>();
        services.AddSingleton<IPromptShortcut, PromptShortcut>();
        services.AddSingleton<IPromptShortcut, ProvocativePromptShortcut>();

        // Log that the module has been configured with ProtectedModuleOptions
        logger.Log(Level.Information, "Talrinix.Optimizely.AIAssistant was configured with ProtectedModuleOptions");

        // Retrieve the root path for module resources.
        var provider = services.BuildServiceProvider();
        // This provider is built only to read the protected module root path and configuration
        // before the container is final; it is a separate container from the app's own.
        var rootPath = provider.GetInstance<ProtectedModuleOptions>().RootPath;

        // Configuration may be null here, in which case the TinyMCE plugin is not registered and
        // only a warning is logged.
        var configuration = provider.GetService<IConfiguration>();

        // Define the path for the TinyMCE plugin file based on the root path and module name.
        var moduleName = typeof(TokenService).Assembly.GetName().Name;
        // A root path such as "~/EPiServer/" becomes "/EPiServer/" plus the assembly name plus
        // "/", giving a browser-usable URL.
        var pluginFilePath = rootPath.Replace("~/","/") + moduleName + "/";
        // The version segment must match the folder the client resources are served from, or the
        // plugin script will not load.
        var version = VersionResolver.Resolve(configuration);
        var tinyMcePluginFilePath = pluginFilePath +  version + "/ClientResources/tiny/plugin-tinymce.js";
        if (configuration != null)
        {
            // Add the plugin to the TinyMCE configuration, registering it so that it's included when the TinyMCE editor is loaded.
            services.Configure<TinyMceConfiguration>(config =>
            {
                // Adds the plugin to the default TinyMCE configuration, so every rich-text
                // property gets it unless a narrower configuration overrides it.
                config.Default()
                    .AddExternalPlugin("aiassistant", tinyMcePluginFilePath, ( settings,  content,  propertyName) =>
                    {
                        // This callback runs for each editor instance, so every value set here is
                        // specific to that content and property.
                        settings["propname"] = propertyName;
                        // Content can be null, so contentid may be null as well.
                        settings["contentid"] = content?.ContentLink?.ToString();
                        settings["lang"] = HelperService.GetLanguage(content);
                        // A fresh correlation id is made every time an editor is rendered.
                        settings["correlationid"] = Guid.NewGuid().ToString(); 
                        // The lang value set above is reused as the culture; an empty string gives
                        // the invariant culture.
                        settings["shortcuts"] = HelperService.GetShortcutsStringRTE(content, propertyName,
                            new CultureInfo(settings["lang"]?.ToString() ?? ""));
                        // The same culture is built a second time for the role check.
                        settings["userInRole"] = HelperService.IsUserInRole(content, propertyName,
                            new CultureInfo(settings["lang"]?.ToString() ?? ""));
                        // The chained settings below are static for all editors and are read from
                        // configuration once at registration.
                        return;
                    })
                    .AddSetting("pluginclientid", configuration["Talrinix:AIAssistant:ApiKey"] ?? "", true)
                    .AddSetting("pluginversion", version, true)
                    .AddSetting("pluginpath", pluginFilePath + version + "/", true)
                    .AddSetting("pluginmodulepath", pluginFilePath, true)
                    .AddSetting("imagewidth", configuration["Talrinix:AIAssistant:DefaultTinyMceImageWidth"] ?? "1024", true);
            });
            
            // Log the successful addition of AIAssistant in TinyMceConfiguration.
            logger.Log(Level.Information,
                $"Added AIAssistant to TinyMceConfiguration, path: {tinyMcePluginFilePath}.");
        }
        else
        {
            // Without configuration the editor loads with no AI plugin.
            logger.Log(Level.Warning,
                $"AIAssistant NOT added TinyMceConfiguration.");
        }
    }
}

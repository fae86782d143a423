/*
 * Wires the AI assistant and SEO manager into an Optimizely host through extension methods on the
 * service collection, TinyMCE settings, endpoint builder and application builder. AddSEOManager
 * delegates to AddAIAssistant, which registers the core services only once, guarded by a private
 * marker singleton. It then appends the caller's option overrides and, if requested, a TinyMCE
 * post-configure step. That step runs when TinyMCE options are resolved, and it reads module
 * paths, version and AIAssistantOptions from the service locator. The hub mapping and
 * image-analysis hooks run later on the application side, so they resolve their options and
 * services from the built container.
 */
using System.Globalization;
using System.Reflection;
using EPiServer.Cms.TinyMce.Core;
using EPiServer.ServiceLocation;
using Talrinix.Optimizely.AIAssistant.Converters;
using Talrinix.Optimizely.AIAssistant.Hub;
using Talrinix.Optimizely.AIAssistant.Logging;
using Talrinix.Optimizely.AIAssistant.Services;
using Talrinix.Optimizely.AIAssistant.Shortcuts;
using Talrinix.Optimizely.AIAssistant.Stores;
using Talrinix.Optimizely.AIAssistant.ToolPacks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;

namespace Talrinix.Optimizely.AIAssistant;

public static class ServiceCollectionExtension
{
    /// <summary>
    /// Registers AIAssistant with the default settings and enables the SEO Manager
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/>, which the settings will be added to.</param>
    /// <param name="enableAccessibility">Enables the WCAG checker.</param>
    /// <param name="enableAI">Enables the use of AI in SEO Manager.</param>
    public static IServiceCollection AddSEOManager(
        this IServiceCollection services,
        bool enableAccessibility = true,
        bool enableAI            = true)
    {
        // Passes false so the SEO manager setup never adds the TinyMCE plugin. The lambda runs
        // after the "Talrinix:AIAssistant" section is bound, so these three flags override whatever
        // the configuration file says.
        return services.AddAIAssistant(false, options =>
        {
            options.EnableSeoManager      = true;
            options.EnableWcagChecker     = enableAccessibility;
            options.EnableAIForSeoManager = enableAI;
        });
    }

    public static IServiceCollection AddAIAssistant(
        this IServiceCollection services,   
        bool addToDefaultTinyMCE = true, 
        Action<AIAssistantOptions>? setupAction = null)
    {
        // Only register core services if not already registered
        if (!services.Any(descriptor => descriptor.ServiceType == typeof(AIAssistantRegistration)))
        {
            RegisterAIAssistantServices(services);
            services.AddSingleton(new AIAssistantRegistration());
        }
        
        if (setupAction != null)
        {
            // Each call appends another Configure action, and they run in registration order. If
            // two calls set the same property, the later one wins.
            services.Configure(setupAction);
        }
        
        if (addToDefaultTinyMCE)
        {
            AddAIAssistantToTinyMCE(services);
        }

        return services;
    }
    
    private static void RegisterAIAssistantServices(IServiceCollection services)
    {
        // The logger is built by hand because no service provider exists yet at registration time.
        var aiLoggerFactory = new OptimizelyAiLoggerFactory();
        var logger = aiLoggerFactory.Create(typeof(ServiceCollectionExtension));
        
        services.Configure<EPiServer.Shell.Modules.ProtectedModuleOptions>(pm =>
        {
            // The case-insensitive name check stops a second module entry from being added when
            // the host already lists this module.
            if (!pm.Items.Any(i => i.Name.Equals("Talrinix.Optimizely.AIAssistant", StringComparison.OrdinalIgnoreCase)))
            {
                pm.Items.Add(new EPiServer.Shell.Modules.ModuleDetails { Name = "Talrinix.Optimizely.AIAssistant", ResourcePath = "{rootpath}{modulename}" });
            }
        });
        
        // Binding is registered before any caller setup action, so code overrides take precedence
        // over configuration values.
        services.AddOptions<AIAssistantOptions>().BindConfiguration("Talrinix:AIAssistant");
        
        // Add Authorization as early as possible
        services.AddAuthorization();
        
        // Configure authorization policies with proper role support
        services.AddOptions<AuthorizationOptions>()
            .Configure<IOptions<AIAssistantOptions>>((options, assistantOptions) =>
            {
                // The options value is read once, when AuthorizationOptions are built. Every
                // assertion below closes over this one snapshot.
                var settings = assistantOptions.Value;
                // A member of either role passes the admin policy and always passes the menu
                // policy. It passes the SEO policy only while the SEO manager is enabled.
                var adminRoles = new[] { "AIEditors", "WebAdmins" };
                
                // Policy for AI admin access
                options.AddPolicy(AIAssistantPolicies.AdminAccess, policy =>
                {
                    // RequireRole with an array is satisfied by membership in any one of the
                    // listed roles.
                    policy.RequireAuthenticatedUser()
                          .RequireRole(adminRoles);
                });
                
                // Policy for SEO manager access - at least one of these roles is required
                options.AddPolicy(AIAssistantPolicies.SeoManagerAccess, policy =>
                {
                    // When EnableSeoManager is false this policy denies everyone, admins included.
                    // Blank role names are ignored, and a null SEOManagerAccessRoles counts as no
                    // match. Example: a WebAdmins user with the SEO manager disabled is denied,
                    // while an editor in a configured SEO role is allowed once it is enabled.
                    policy.RequireAuthenticatedUser()
                          // Use a more explicit assertion instead of RequireRole with array
                          .RequireAssertion(context => 
                              settings.EnableSeoManager && 
                              (adminRoles.Any(context.User.IsInRole) || 
                               (settings.SEOManagerAccessRoles?.Any(role => !string.IsNullOrWhiteSpace(role) && context.User.IsInRole(role)) ?? false)));
                });
                
                // Policy for AI Assistant at menu level (dashboard & content assistant)
                options.AddPolicy(AIAssistantPolicies.MenuAccess, policy =>
                {
                    // Admin roles pass here regardless of the SEO switch. Configured SEO roles
                    // pass only while EnableSeoManager is true. Example: a user whose only role is
                    // listed in SEOManagerAccessRoles is denied when the SEO manager is off.
                    policy.RequireAuthenticatedUser()
                          // Permitir a administradores ou a utilizadores com papel de SEO manager
                          .RequireAssertion(context => 
                              adminRoles.Any(context.User.IsInRole) ||
                              (settings.EnableSeoManager && 
                               (settings.SEOManagerAccessRoles?.Any(role => !string.IsNullOrWhiteSpace(role) && context.User.IsInRole(role)) ?? false)));
                });
            });
        
        // Registrar o logger factory como singleton
        services.AddSingleton<IAiLoggerFactory, OptimizelyAiLoggerFactory>();
        
        // Singletons share one instance for the life of the application, so any state they hold is
        // shared across all requests.
        services.AddSingleton<TokenService>();
        services.AddSingleton<AIAssistantService>();
        services.AddSingleton<ImageAnalyzerService>();
        services.AddSingleton<ISeoFieldResolver, SeoFieldResolver>();
        services.AddSingleton<ISeoScanJobStore, SeoScanJobStore>();
        services.AddSingleton<ISeoScanQueue, SeoScanQueue>();
        services.AddSingleton<SeoScanService>();
        services.AddSingleton<SeoReviewStateStore>();
        // This store is transient, unlike its neighbours, so each resolution creates a new
        // instance.
        services.AddTransient<SeoWcagIgnoredRuleStore>();
        services.AddSingleton<SeoContentService>();
        services.AddSingleton<SeoSuggestionService>();
        // The hosted service is started by the host. It resolves the same singleton queue and job
        // store instances registered above.
        services.AddHostedService<SeoScanBackgroundService>();
        services.AddTransient<RequestMapper, RequestMapper>();
        services.AddTransient<AssistantStore>();
        services.AddTransient<InstructionStore>();
        
        // EF-free instruction stores
        services.AddAIInstructionStores(options =>
        {
            // Adiciona recursos embutidos do assembly atual (Talrinix.Optimizely.AIAssistant)
            options.AddEmbeddedStore(typeof(ServiceCollectionExtension).Assembly,
                priority: 10);
            
            // Opcional: configurar cache
            options.EnableCaching = true;
            // Instruction lookups are cached for one hour, so edits to instruction sources may
            // take up to that long to appear.
            options.CacheDuration = TimeSpan.FromHours(1);
            // The built-in embedded store is registered with priority 10.
            // AddEmbeddedInstructionStore defaults to 20 for stores added by the host.
            options.IncludeFallbackStore = true;
        });

        // These resolvers are singletons, so any scoped or transient dependencies they take are
        // fixed at their first resolution.
        services.AddSingleton<IAssistantInstructionsResolver, PropertyAssistantInstructionsResolver>();
        services.AddSingleton<IAssistantInstructionsResolver, InstructionStoreBasedResolver>();
        services.AddSingleton<IAssistantModelsResolver, DefaultAssistantModelResolver>();
        services.AddSingleton<IAITinyMceTemplateResolver, AITinyMceTemplateResolver>();

        // Both resolvers register under one interface. Injecting IEnumerable yields them in this
        // order, while a single IPlaceholderResolver dependency resolves to the last one,
        // ThisPlaceholderResolver.
        services.AddTransient<IPlaceholderResolver, PageIdPlaceholderResolver>();
        services.AddTransient<IPlaceholderResolver, ThisPlaceholderResolver>();

        services.AddTransient<IMediaPropertyResolverResolver, MediaPropertyResolverResolver>();
        services.AddTransient<IFolderResolver, DefaultFolderResolver>();
        services.AddTransient<IAssetService, AssetService>();
        
        // Register shortcuts
        services.AddSingleton<IPromptShortcut, SuggestPromptShortcut>();
        services.AddSingleton<IPromptShortcut, SummarizeShortPromptShortcut>();
        services.AddSingleton<IPromptShortcut, CheckSpellingPromptShortcut>();
        services.AddSingleton<IPromptShortcut, SummarizePromptShortcut>();
        services.AddSingleton<IPromptShortcut, SalesSumPromptShortcut>();
        services.AddSingleton<IPromptShortcut, TranslatePromptShortcut>();
        services.AddSingleton<IPromptShortcut, ShortenPromptShortcut>();
        services.AddSingleton<IPromptShortcut, ElaboratePromptShortcut>();
        
        // Tone shortcuts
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

        logger.Information("Talrinix.Optimizely.AIAssistant was configured with ProtectedModuleOptions");
        
        // Property converters
        services.AddSingleton<IPropertyConverterRegistry, PropertyConverterRegistry>();
        // Converters are collected under one interface in this order, alongside the registry
        // singleton above.
        services.AddSingleton<IPropertyJsonConverter, StringListConverter>();
        services.AddSingleton<IPropertyJsonConverter, LocalizedStringConverter>();
        services.AddSingleton<IPropertyJsonConverter, DefaultContentAreaConverter>();
        services.AddSingleton<IPropertyJsonConverter, DefaultCategoryListConverter>();
        services.AddSingleton<IPropertyJsonConverter, TempBlockConverter>();
        
        // Tool packs - register all available types
        services.AddSingleton<IToolPack, ImageToolPack>();
        services.AddSingleton<IToolPack, UpdateToolPack>();
        services.AddSingleton<IToolPack, PublishToolPack>();
        services.AddSingleton<IToolPack, CreateToolPack>();
        services.AddSingleton<IToolPack, ContentLookupToolPack>();
        services.AddSingleton<IToolPack, ContentDetailsToolPack>();
        services.AddSingleton<IToolPack, CategoriesToolPack>();
        services.AddSingleton<IToolPack, VisitorGroupsToolPack>();
        services.AddSingleton<IToolPack, SiteInfoToolPack>();
        services.AddSingleton<IToolPack, AssistantInstructionsToolPack>();
        services.AddSingleton<IToolPack, UIToolPack>();
        services.AddSingleton<IToolPack, AssistantManagementToolPack>();
        services.AddSingleton<IToolPack, UserAPIInstructionsToolPack>();
        
        // SignalR must be registered for the hub that MapAIAssistantHub maps.
        AddSignalRIfNotRegistered(services);
    }
    
    /// <summary>
    /// Adds SignalR to the <see cref="IServiceCollection"/> if it is not already registered.
    /// </summary>
    /// <param name="services">The <see cref="IServiceCollection"/> to add the SignalR.</param>
    /// <returns>A reference to <see cref="IServiceCollection"/> after the operation has completed.</returns>
    public static IServiceCollection AddSignalRIfNotRegistered(this IServiceCollection services)
    {
        // The marker type is matched by its full name string, so no compile-time reference to that
        // SignalR type is needed. Calling this more than once adds SignalR only once.
        var serviceDescriptor = services.FirstOrDefault(s => s.ServiceType.FullName == "Microsoft.Extensions.DependencyInjection.SignalRMarkerService");
        if (serviceDescriptor is null)
        {
            services.AddSignalR();
        }

        return services;
    }
    
    /// <summary>
    /// Maps the AI Assistant SignalR hub for real-time communication.
    /// Must be called during endpoint configuration in your module.
    /// </summary>
    /// <param name="endpoints">The endpoint route builder.</param>
    /// <param name="configuredPath">The optional path to the SignalR hub. Defaults to "/talrinix-progresshub" if not specified.</param>
    /// <returns>The endpoint convention builder for additional configuration.</returns>
    public static IEndpointConventionBuilder MapAIAssistantHub(
        this IEndpointRouteBuilder endpoints,
        string? configuredPath = null)
    {
        // If no path is passed, the hub maps here and the SignalRHubPath option is left untouched.
        var hubPath = "/talrinix-progresshub";
        
        if (!string.IsNullOrWhiteSpace(configuredPath))
        {
            // The service locator is used here, so this must run after the container is built, as
            // it is during endpoint configuration. Writing into the options value changes the
            // shared instance, so later readers of SignalRHubPath see the mapped path.
            var instance = EPiServer.ServiceLocation.ServiceLocator.Current.GetInstance<IOptions<AIAssistantOptions>>();
            instance.Value.SignalRHubPath = configuredPath;
            hubPath = configuredPath;
        }
        return endpoints.MapHub<ProgressHub>(hubPath);
    }
    
    /// <summary>
    /// Registers a custom MCP tool type with the AI Assistant.
    /// </summary>
    /// <param name="services">The service collection.</param>
    /// <param name="mcpToolType">The type of class that contains MCP tool methods.</param>
    /// <param name="scope">Optional scope to restrict where this tool type will be used. Default is All.</param>
    /// <returns>The service collection for chaining.</returns>
    public static IServiceCollection RegisterMcpToolType(
        this IServiceCollection services,
        Type mcpToolType,
        ToolScope scope = ToolScope.All)
    {
        // Any registration error is logged and swallowed. The collection is returned either way,
        // so chained calls keep going.
        try
        {
            McpToolRegistry.RegisterToolType(mcpToolType, scope);
            
            var loggerFactory = new OptimizelyAiLoggerFactory();
            var logger = loggerFactory.Create(typeof(ServiceCollectionExtension));
            logger.Information($"Registered MCP tool type: {mcpToolType.FullName} with scope: {scope}");
        }
        catch (Exception ex)
        {
            var loggerFactory = new OptimizelyAiLoggerFactory();
            var logger = loggerFactory.Create(typeof(ServiceCollectionExtension));
            logger.Error(ex, $"Error registering MCP tool types: {ex.Message}");
        }
        
        return services;
    }

    /// <summary>
    /// Adds AIAssistant to TinyMce using post-configuration. The AI settings will only be added to the Default TinyMce editor
    /// </summary>
    public static IServiceCollection AddAIAssistantToTinyMCE(this IServiceCollection services)
    {
        // TryAddEnumerable skips the add when the same implementation type is already registered.
        // Repeated calls therefore attach the plugin only once.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IPostConfigureOptions<TinyMceConfiguration>, AIAssistantTinyMcePostConfigure>());
        return services;
    }

    /// <summary>
    /// Has no members. Its only job is to be present in the collection as the marker that
    /// AddAIAssistant checks.
    /// </summary>
    private sealed class AIAssistantRegistration
    {
    }

    private sealed class AIAssistantTinyMcePostConfigure : IPostConfigureOptions<TinyMceConfiguration>
    {
        public void PostConfigure(string name, TinyMceConfiguration config)
        {
            // Only the unnamed default configuration is changed. Named TinyMCE configurations are
            // left as they are.
            if (name == Microsoft.Extensions.Options.Options.DefaultName)
            {
                AddAIAssistantToTinyMCE(config.Default());
            }
        }
    }

    /// <summary>
    /// Adds AIAssistant to TinyMceSettings. Only settings use for RTE (TextEditorModel)
    /// </summary>
    public static TinyMceSettings AddAIAssistantToTinyMCE(this TinyMceSettings tinySettings)
    {
        // This reads from the service locator, so it works only once the container exists, which
        // holds when options are post-configured.
        var logger = new OptimizelyAiLoggerFactory().Create(typeof(ServiceCollectionExtension));
        var sp = EPiServer.ServiceLocation.ServiceLocator.Current;
        var rootPath = sp.GetInstance<EPiServer.Shell.Modules.ProtectedModuleOptions>().RootPath;
        // Guarantees a trailing slash. Example: "~/EPiServer" becomes "~/EPiServer/", and a null
        // root path becomes "/".
        if (rootPath?.EndsWith("/") != true)
        {
            rootPath += "/";
        }
        var config = sp.GetService<Microsoft.Extensions.Configuration.IConfiguration>();
        var options = sp.GetService<IOptions<AIAssistantOptions>>().Value;
        var moduleName = typeof(TokenService).Assembly.GetName().Name;
        // Example: root "~/EPiServer/" gives "/EPiServer/" plus the assembly name of TokenService
        // plus "/".
        var modulePath = rootPath.Replace("~/", "/") + moduleName + "/";
        // The version becomes a path segment, so client resources are requested from a
        // version-specific folder.
        var version = VersionResolver.Resolve(config);

        // Gives "{modulePath}{version}/ClientResources/tiny/plugin-tinymce.js". The same
        // modulePath and version also feed the pluginpath setting.
        var pluginPath = modulePath + version + "/ClientResources/tiny/plugin-tinymce.js";

        
        // The callback gets the edited content and property name, so these values are computed for
        // each property. Each computation gets a new correlation id. The AddSetting values that
        // follow are the same for every editor.
        tinySettings.AddExternalPlugin("aiassistant", pluginPath, (settings, content, propertyName) =>
        {
            settings["propname"] = propertyName;
            settings["contentid"] = content?.ContentLink?.ToString();
            settings["lang"] = HelperService.GetLanguage(content);
            settings["correlationid"] = Guid.NewGuid().ToString();
            // Reuses the language just stored. If it is null, the empty culture name yields the
            // invariant culture.
            settings["shortcuts"] = HelperService.GetShortcutsStringRTE(content, propertyName, new CultureInfo(settings["lang"]?.ToString() ?? ""));
            // The plugin is marked as unavailable whenever the site is disabled, even for users in
            // the required role.
            settings["userInRole"] = HelperService.IsUserInRole(content, propertyName, new CultureInfo(settings["lang"]?.ToString() ?? "")) && !HelperService.IsSiteDisabled(options);
        }).AddSetting("pluginclientid", options.ApiKey ?? "")
          .AddSetting("pluginversion", version)
          .AddSetting("pluginpath", modulePath + version + "/")
          .AddSetting("pluginmodulepath", modulePath)
          .AddSetting("plugindisableupload", options.DisableImageUpload)
          .AddSetting("imagewidth", options.DefaultTinyMceImageWidth ?? "1024")
          ;
        logger.Information($"Added AIAssistant to TinyMceConfiguration, path: {pluginPath}."); 

        return tinySettings;
    }

    /// <summary>
    /// Enable image analysis in a builder
    /// </summary>
    public static IApplicationBuilder AddImageAnalyzer(this IApplicationBuilder app)
    {
        // The handler is attached once, when the application is built, and stays attached for the
        // application's lifetime.
        var contentEvents = app.ApplicationServices.GetRequiredService<EPiServer.Core.IContentEvents>();
        
        // Fires for every newly created content item. Only ImageData items go on to analysis;
        // other content passes through untouched.
        contentEvents.CreatedContent += (sender, e) =>
        {
            if (e.Content is EPiServer.Core.ImageData image)
            {   
                // Kick off image analysis
                var imageAnalyzerService = app.ApplicationServices.GetRequiredService<ImageAnalyzerService>();
                // The analyzer is resolved from the root provider on each event, which returns the
                // one singleton instance.
                imageAnalyzerService?.AnalyzeImageAndUpdateProperties(image);
            }
        };
        return app;
    }
    
    /// <summary>
    /// Adds an embedded resource instruction store with the specified configuration
    /// </summary>
    public static IServiceCollection AddEmbeddedInstructionStore(
        this IServiceCollection services,
        Assembly? assembly = null,
        string? resourceRootNamespace = null,
        string folderName = "Instructions",
        int priority = 20)
    {
        // With no assembly given, the default is the assembly that called this method, so a host
        // can register its own embedded instructions without passing one.
        assembly ??= Assembly.GetCallingAssembly();
        // The store is appended through Configure, so it sits alongside stores added elsewhere,
        // including the built-in one at priority 10.
        services.Configure<AIInstructionStoreOptions>(options =>
        {
            options.AddEmbeddedStore(assembly, resourceRootNamespace, folderName, priority);
        });
        
        // Register the instruction store factory if not already registered
        if (!services.Any(s => s.ServiceType == typeof(IAIInstructionStore)))
        {
            // Skipped when any IAIInstructionStore registration already exists, so the store
            // infrastructure is not added a second time.
            services.AddAIInstructionStores();
        }
        
        var logger = new OptimizelyAiLoggerFactory().Create(typeof(ServiceCollectionExtension));
        // Used only in the log message. Without an explicit namespace, the assembly name is shown.
        var actualNamespace = resourceRootNamespace ?? assembly.GetName().Name;
        logger.Information($"Registered EmbeddedResourceAiInstructionStore with assembly '{assembly.GetName().Name}', " +
                          $"namespace '{actualNamespace}', folder '{folderName}', and priority {priority}");
        
        return services;
    }
}

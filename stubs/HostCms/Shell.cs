// Stand-in for the host CMS editing shell: protected modules, client resource paths, editor
// descriptors and their metadata, the TinyMCE settings and the quick-navigator menu.
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using EPiServer.Core;
using EPiServer.Shell.ObjectEditing.EditorDescriptors;

namespace EPiServer.Shell.Modules
{
    public class ModuleDetails
    {
        public string Name { get; set; }
        public string ResourcePath { get; set; }
    }

    public class ProtectedModuleOptions
    {
        public string RootPath { get; set; } = "~/EPiServer/";
        public IList<ModuleDetails> Items { get; } = new List<ModuleDetails>();
    }

    /// <summary>
    /// Serves each protected module's files from modules/_protected/{Name}/ in the application folder
    /// at {RootPath}{Name}/, with or without a version segment before ClientResources.
    /// </summary>
    public static class ProtectedModuleFiles
    {
        public static IApplicationBuilder UseProtectedModuleFiles(this IApplicationBuilder app)
        {
            var options = app.ApplicationServices.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value;
            foreach (var module in options.Items)
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "modules", "_protected", module.Name);
                var prefix = new PathString(options.RootPath.Replace("~/", "/") + module.Name);
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                app.Use((context, next) =>
                {
                    var segments = context.Request.Path.StartsWithSegments(prefix, out var rest) ? rest.Value.Split('/', 3) : [];
                    if (segments.Length == 3 && segments[2].StartsWith("ClientResources/", StringComparison.OrdinalIgnoreCase))
                    {
                        context.Request.Path = prefix.Add("/" + segments[2]);
                    }
                    return next(context);
                });
                app.UseStaticFiles(new StaticFileOptions { RequestPath = prefix, FileProvider = new PhysicalFileProvider(folder) });
            }
            return app;
        }
    }
}

namespace EPiServer.Shell
{
    public static class Paths
    {
        public static string ProtectedRootPath { get; set; } = "/EPiServer/";

        public static string ToResource(Type moduleType, string path) => ToResource(moduleType.Assembly.GetName().Name, path);
        public static string ToResource(string moduleName, string path) => ProtectedRootPath + moduleName + "/" + path;
        public static string ToClientResource(string moduleName, string path) =>
            ProtectedRootPath + moduleName + "/" + path;
    }

}

namespace EPiServer.Shell.ObjectEditing
{
    public class ExtendedMetadata
    {
        public string PropertyName { get; set; }
        public object Model { get; set; }
        public ExtendedMetadata Parent { get; set; }
        public string ClientEditingClass { get; set; }
        public IDictionary<string, object> EditorConfiguration { get; } = new Dictionary<string, object>();
    }

    /// <summary>Keeps the editor descriptor per value type and UI hint and builds the metadata for a property.</summary>
    public class MetadataHandlerRegistry
    {
        private readonly Dictionary<(Type, string), EditorDescriptor> _handlers = new();

        /// <summary>
        /// The behavior argument is ignored in this stub, and a second descriptor for the same type
        /// and hint replaces the first, so CreateMetadata runs one descriptor at most. The CMS
        /// keeps several descriptors per type and uses the behavior to order them or to drop the
        /// default ones.
        /// </summary>
        public void RegisterMetadataHandler(Type type, EditorDescriptor handler, string uiHint, EditorDescriptorBehavior behavior) =>
            _handlers[(type, uiHint ?? string.Empty)] = handler;

        public void RegisterAssembly(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => typeof(EditorDescriptor).IsAssignableFrom(t) && !t.IsAbstract))
            foreach (var reg in type.GetCustomAttributes<EditorDescriptorRegistrationAttribute>())
                RegisterMetadataHandler(reg.TargetType, (EditorDescriptor)Activator.CreateInstance(type), reg.UIHint, reg.EditorDescriptorBehavior);
        }

        public EditorDescriptor Get(Type type, string uiHint) => _handlers.TryGetValue((type, uiHint ?? string.Empty), out var handler) ? handler : null;

        /// <summary>Runs the descriptor that matches a content property and returns the metadata it produced.</summary>
        public ExtendedMetadata CreateMetadata(IContent content, string propertyName)
        {
            var info = content.GetType().GetProperty(propertyName);
            var attributes = info?.GetCustomAttributes().ToList() ?? new List<Attribute>();
            var hint = attributes.OfType<System.ComponentModel.DataAnnotations.UIHintAttribute>().FirstOrDefault()?.UIHint ?? string.Empty;
            var metadata = new ExtendedMetadata { PropertyName = propertyName, Parent = new ExtendedMetadata { Model = content } };
            Get(info?.PropertyType ?? typeof(string), hint)?.ModifyMetadata(metadata, attributes);
            return metadata;
        }
    }
}

namespace EPiServer.Shell.ObjectEditing.EditorDescriptors
{
    using EPiServer.Shell.ObjectEditing;

    public enum EditorDescriptorBehavior { Default, OverrideDefault, PlaceLast, ExtendBase }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class EditorDescriptorRegistrationAttribute : Attribute
    {
        public Type TargetType { get; set; }
        public string UIHint { get; set; } = string.Empty;
        public EditorDescriptorBehavior EditorDescriptorBehavior { get; set; }
    }

    public class EditorDescriptor
    {
        public string ClientEditingClass { get; set; }
        public virtual void ModifyMetadata(ExtendedMetadata metadata, IEnumerable<Attribute> attributes)
        {
            if (!string.IsNullOrEmpty(ClientEditingClass)) metadata.ClientEditingClass = ClientEditingClass;
        }
    }
}

namespace EPiServer.Cms.Shell.UI.ObjectEditing.EditorDescriptors
{
    public class StringEditorDescriptor : EditorDescriptor { }
}

namespace EPiServer.Cms.Shell
{
    internal static class NamespaceMarker { }
}

namespace EPiServer.Cms.TinyMce.Core
{
    public class TinyMceSettings
    {
        private readonly List<(string Name, string Path, Action<IDictionary<string, object>, IContent, string> Callback)> _plugins = new();
        public IDictionary<string, object> Settings { get; } = new Dictionary<string, object>();
        public IReadOnlyList<(string Name, string Path, Action<IDictionary<string, object>, IContent, string> Callback)> ExternalPlugins => _plugins;

        public TinyMceSettings AddExternalPlugin(string name, string path, Action<IDictionary<string, object>, IContent, string> callback)
        {
            _plugins.Add((name, path, callback));
            return this;
        }

        public TinyMceSettings AddSetting(string key, object value)
        {
            Settings[key] = value;
            return this;
        }

        /// <summary>The settings an editor of the given property gets, with each plugin's callback applied.</summary>
        public IDictionary<string, object> ForProperty(IContent content, string propertyName)
        {
            var result = new Dictionary<string, object>(Settings);
            foreach (var plugin in _plugins) plugin.Callback?.Invoke(result, content, propertyName);
            return result;
        }
    }

    public class TinyMceConfiguration
    {
        private readonly TinyMceSettings _default = new();
        public TinyMceSettings Default() => _default;
    }
}

namespace EPiServer.Web
{
    public class QuickNavigatorMenuItem
    {
        public QuickNavigatorMenuItem(string menuItemText, string url, string javascriptUrl, string enabledScript, string javascriptInit)
        {
            MenuItemText = menuItemText; Url = url; JavascriptUrl = javascriptUrl; EnabledScript = enabledScript; JavascriptInit = javascriptInit;
        }
        public string MenuItemText { get; }
        public string Url { get; }
        public string JavascriptUrl { get; }
        public string EnabledScript { get; }
        public string JavascriptInit { get; }
    }

    public interface IQuickNavigatorItemProvider
    {
        int SortOrder { get; }
        IDictionary<string, QuickNavigatorMenuItem> GetMenuItems(ContentReference currentContent);
    }
}

namespace EPiServer.Web
{
    public class UIPathResolver
    {
        public virtual string CombineWithUI(string path) => EPiServer.Shell.Paths.ProtectedRootPath + "CMS/" + path;
        public virtual string CombineWithUIRelativeOrAbsolute(string path) => CombineWithUI(path);
    }
}

// Stand-in for the host CMS framework (service locator, logging, initialization modules,
// localization, HTML parsing and the namespaces the precompiled admin view imports).
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.ServiceLocation
{
    public enum ServiceInstanceScope { Transient, Singleton, Scoped }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute() { }
        public ServiceConfigurationAttribute(Type serviceType) { ServiceType = serviceType; }
        public Type ServiceType { get; set; }
        public ServiceInstanceScope Lifecycle { get; set; } = ServiceInstanceScope.Transient;
    }

    public interface IServiceLocator : IServiceProvider
    {
        T GetInstance<T>();
        IEnumerable<T> GetAllInstances<T>();
    }

    /// <summary>The host's container; inside a request it answers from the request's scope.</summary>
    public class ServiceLocator : IServiceLocator
    {
        private readonly IServiceProvider _root;
        private ServiceLocator(IServiceProvider root) { _root = root; }
        public static IServiceLocator Current { get; private set; }
        public static void SetServiceProvider(IServiceProvider provider) => Current = new ServiceLocator(provider);

        private IServiceProvider Provider =>
            _root.GetService<Microsoft.AspNetCore.Http.IHttpContextAccessor>()?.HttpContext?.RequestServices ?? _root;

        public object GetService(Type serviceType) => Provider.GetService(serviceType);
        public T GetInstance<T>() => Provider.GetRequiredService<T>();
        public IEnumerable<T> GetAllInstances<T>() => Provider.GetServices<T>();
    }

    public static class ServiceProviderExtensions
    {
        public static T GetInstance<T>(this IServiceProvider provider) => provider.GetRequiredService<T>();

        /// <summary>Registers the classes of an assembly that carry [ServiceConfiguration], as the host's scan does.</summary>
        public static IServiceCollection AddServiceConfigurations(this IServiceCollection services, Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            foreach (var attr in type.GetCustomAttributes<ServiceConfigurationAttribute>())
            {
                var lifetime = attr.Lifecycle switch
                {
                    ServiceInstanceScope.Singleton => ServiceLifetime.Singleton,
                    ServiceInstanceScope.Scoped => ServiceLifetime.Scoped,
                    _ => ServiceLifetime.Transient
                };
                services.Add(new ServiceDescriptor(attr.ServiceType ?? type, type, lifetime));
            }
            return services;
        }
    }
}

namespace EPiServer.Logging
{
    public enum Level { Trace, Debug, Information, Warning, Error, Critical }

    public interface ILogger
    {
        void Log(Level level, string message, Exception exception = null);
        bool IsEnabled(Level level);
    }

    public static class LoggerExtensions
    {
        public static void Trace(this ILogger logger, string message) => logger.Log(Level.Trace, message);
        public static void Debug(this ILogger logger, string message) => logger.Log(Level.Debug, message);
        public static void Information(this ILogger logger, string message) => logger.Log(Level.Information, message);
        public static void Warning(this ILogger logger, string message) => logger.Log(Level.Warning, message);
        public static void Warning(this ILogger logger, string message, Exception exception) => logger.Log(Level.Warning, message, exception);
        public static void Error(this ILogger logger, string message) => logger.Log(Level.Error, message);
        public static void Error(this ILogger logger, string message, Exception exception) => logger.Log(Level.Error, message, exception);
        public static void Critical(this ILogger logger, string message, Exception exception = null) => logger.Log(Level.Critical, message, exception);
    }

    /// <summary>Hands log lines to the host's Microsoft.Extensions.Logging factory when one is set.</summary>
    public static class LogManager
    {
        public static Microsoft.Extensions.Logging.ILoggerFactory LoggerFactory { get; set; }

        public static ILogger GetLogger() => GetLogger(new System.Diagnostics.StackFrame(1, false).GetMethod()?.DeclaringType ?? typeof(LogManager));
        public static ILogger GetLogger(Type type) => new Logger(type.FullName);

        private sealed class Logger(string category) : ILogger
        {
            public bool IsEnabled(Level level) => LoggerFactory?.CreateLogger(category).IsEnabled((Microsoft.Extensions.Logging.LogLevel)level) ?? false;
            public void Log(Level level, string message, Exception exception = null)
            {
                var target = LoggerFactory?.CreateLogger(category);
                if (target is not null)
                    Microsoft.Extensions.Logging.LoggerExtensions.Log(target, (Microsoft.Extensions.Logging.LogLevel)level, exception, "{Message}", message);
            }
        }
    }
}

namespace EPiServer.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(params Type[] dependencies) { Dependencies = dependencies; }
        public Type[] Dependencies { get; }
    }

    public interface IInitializableModule
    {
        void Initialize(EPiServer.Framework.Initialization.InitializationEngine context);
        void Uninitialize(EPiServer.Framework.Initialization.InitializationEngine context);
    }
}

namespace EPiServer.Framework.Initialization
{
    /// <summary>Finds the [InitializableModule] classes of the given assemblies and initializes them.</summary>
    public class InitializationEngine
    {
        public List<IInitializableModule> Modules { get; } = new();

        /// <summary>
        /// Modules are created and initialized in the order reflection lists the types, with
        /// [ModuleDependency] ignored, whereas EPiServer's engine orders them so each module's
        /// dependencies initialize first.
        /// </summary>
        public void Initialize(params Assembly[] assemblies)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetTypes())
                         .Where(t => t.GetCustomAttribute<InitializableModuleAttribute>() is not null && typeof(IInitializableModule).IsAssignableFrom(t)))
            {
                var module = (IInitializableModule)Activator.CreateInstance(type);
                module.Initialize(this);
                Modules.Add(module);
            }
        }

        /// <summary>
        /// Uninitializes in the same order as initialization, unlike EPiServer, which uninitializes
        /// modules in reverse order.
        /// </summary>
        public void Uninitialize() => Modules.ForEach(m => m.Uninitialize(this));
    }
}

namespace EPiServer.Web
{
    /// <summary>The host's own core module that add-on modules declare a dependency on.</summary>
    public class InitializationModule { }
}

namespace EPiServer.Framework.Localization
{
    public abstract class LocalizationService
    {
        public abstract string GetString(string resourceKey);
    }
}

namespace EPiServer.Framework.Cache
{
    public interface ISynchronizedObjectInstanceCache { }
}

namespace EPiServer.Framework.Blobs
{
    /// <summary>Binary data kept in memory.</summary>
    public class Blob
    {
        public Blob(Uri id) { ID = id; }
        public static Uri GetContainerIdentifier(Guid id) => new("epi.fx.blob://default/" + id.ToString("N") + "/");
        public Uri ID { get; }
        public byte[] Bytes { get; set; } = Array.Empty<byte>();
        public Stream OpenWrite() => new WriteStream(this);
        public Stream OpenRead() => new MemoryStream(Bytes, false);
        public void Write(Stream data) { using var ms = new MemoryStream(); data.CopyTo(ms); Bytes = ms.ToArray(); }

        private sealed class WriteStream(Blob owner) : MemoryStream
        {
            protected override void Dispose(bool disposing) { owner.Bytes = ToArray(); base.Dispose(disposing); }
        }
    }

    public interface IBlobFactory
    {
        Blob CreateBlob(Uri container, string extension);
        Blob GetBlob(Uri id);
    }

    public class InMemoryBlobFactory : IBlobFactory
    {
        private readonly System.Collections.Concurrent.ConcurrentDictionary<Uri, Blob> _blobs = new();
        public Blob CreateBlob(Uri container, string extension) =>
            _blobs.GetOrAdd(new Uri(container, Guid.NewGuid().ToString("N") + extension), id => new Blob(id));
        public Blob GetBlob(Uri id) => _blobs.TryGetValue(id, out var blob) ? blob : null;
    }

}

namespace EPiServer.HtmlParsing
{
    public enum HtmlFragmentType { Text, Element, EndElement, Comment, Document }

    public class HtmlFragment
    {
        public HtmlFragmentType FragmentType { get; init; }
        public string Name { get; init; }
        public string Value { get; init; }
        public bool IsEmpty { get; init; }
        public IDictionary<string, string> Attributes { get; init; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>Splits HTML into text, element, end-element and comment fragments.</summary>
    public class HtmlStreamReader : IEnumerable<HtmlFragment>
    {
        private static readonly Regex Token = new(@"<!--(?<c>.*?)-->|</(?<end>[A-Za-z][\w:-]*)\s*>|<(?<tag>[A-Za-z][\w:-]*)(?<attrs>(?:\s+[^\s/>=]+(?:\s*=\s*(?:""[^""]*""|'[^']*'|[^\s>]+))?)*)\s*(?<self>/)?>", RegexOptions.Singleline);
        private static readonly Regex Attr = new(@"(?<n>[^\s/>=]+)(?:\s*=\s*(?:""(?<v>[^""]*)""|'(?<v>[^']*)'|(?<v>[^\s>]+)))?");
        private readonly string _html;
        public HtmlStreamReader(string html) { _html = html ?? string.Empty; }

        public IEnumerator<HtmlFragment> GetEnumerator()
        {
            var pos = 0;
            foreach (Match m in Token.Matches(_html))
            {
                if (m.Index > pos) yield return new HtmlFragment { FragmentType = HtmlFragmentType.Text, Value = _html[pos..m.Index] };
                pos = m.Index + m.Length;
                if (m.Groups["c"].Success) yield return new HtmlFragment { FragmentType = HtmlFragmentType.Comment, Value = m.Groups["c"].Value };
                else if (m.Groups["end"].Success) yield return new HtmlFragment { FragmentType = HtmlFragmentType.EndElement, Name = m.Groups["end"].Value };
                else
                {
                    var attrs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (Match a in Attr.Matches(m.Groups["attrs"].Value)) attrs[a.Groups["n"].Value] = System.Net.WebUtility.HtmlDecode(a.Groups["v"].Value);
                    yield return new HtmlFragment { FragmentType = HtmlFragmentType.Element, Name = m.Groups["tag"].Value, IsEmpty = m.Groups["self"].Success, Attributes = attrs };
                }
            }
            if (pos < _html.Length) yield return new HtmlFragment { FragmentType = HtmlFragmentType.Text, Value = _html[pos..] };
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace EPiServer.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentTypeAttribute : Attribute
    {
        public string DisplayName { get; set; }
        public string GUID { get; set; }
    }
}

namespace EPiServer.Authorization
{
    public static class Roles
    {
        public const string WebAdmins = "WebAdmins";
        public const string WebEditors = "WebEditors";
        public const string CmsAdmins = "CmsAdmins";
        public const string CmsEditors = "CmsEditors";
    }
}

// Namespaces that the precompiled admin view imports; it uses no type from them.
namespace EPiServer.ApplicationModules.Plugins { internal static class NamespaceMarker { } }
namespace EPiServer.Cms.Shell.UI.Controllers { internal static class NamespaceMarker { } }
namespace EPiServer.Shell.Web.Mvc.Html { internal static class NamespaceMarker { } }
namespace EPiServer.Web.Mvc.Html { internal static class NamespaceMarker { } }
namespace EPiServer.Shell.Web.TagHelpers { internal static class NamespaceMarker { } }

// Stand-in for the host CMS site, routing and language model (EPiServer.Web, EPiServer.Web.Routing,
// EPiServer.DataAbstraction): sites, hosts, languages, content types and URLs kept in memory.
using System.Globalization;
using EPiServer.Core;

namespace EPiServer.Web
{
    public class HostDefinition
    {
        public string Name { get; set; }
        public Uri Url { get; set; }
        public CultureInfo Language { get; set; }
    }

    public class SiteDefinition
    {
        public static SiteDefinition Current { get; set; }
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public Uri SiteUrl { get; set; }
        public ContentReference StartPage { get; set; } = ContentReference.EmptyReference;
        public ContentReference SiteAssetsRoot { get; set; } = ContentReference.EmptyReference;
        public ContentReference GlobalAssetsRoot { get; set; } = ContentReference.EmptyReference;
        public IList<HostDefinition> Hosts { get; set; } = new List<HostDefinition>();

        public IEnumerable<HostDefinition> GetHosts(CultureInfo language, bool fallbackToNonLanguageHosts) =>
            Hosts.Where(h => h.Language is null ? fallbackToNonLanguageHosts : h.Language.Name == language?.Name);
    }

    public interface ISiteDefinitionRepository
    {
        IEnumerable<SiteDefinition> List();
        SiteDefinition Get(Guid id);
    }

    public class InMemorySiteDefinitionRepository : ISiteDefinitionRepository
    {
        public List<SiteDefinition> Sites { get; } = new();
        public IEnumerable<SiteDefinition> List() => Sites;
        public SiteDefinition Get(Guid id) => Sites.FirstOrDefault(s => s.Id == id);
    }

    public enum ContextMode { Undefined, Default, Edit, Preview }

    /// <summary>Resolves a view template for content; the stand-in knows no templates.</summary>
    public class TemplateResolver
    {
        public virtual object Resolve(object content, string tag) => null;
    }
}

namespace EPiServer.Web.Routing
{
    public class UrlResolverArguments { public EPiServer.Web.ContextMode ContextMode { get; set; } }
    public class RouteArguments { public bool MatchWildcardHost { get; set; } }

    public class UrlBuilder
    {
        public UrlBuilder(string url) { Uri = new Uri(url, UriKind.RelativeOrAbsolute); }
        public Uri Uri { get; }
        public string Path => Uri.IsAbsoluteUri ? Uri.AbsolutePath : Uri.OriginalString.Split('?')[0];
        public override string ToString() => Uri.OriginalString;
    }

    public class RoutedContentData
    {
        public IContent Content { get; set; }
    }

    /// <summary>Builds URLs from the URL segments of the content tree and routes them back.</summary>
    public class UrlResolver
    {
        private readonly IContentLoader _loader;
        /// <summary>
        /// Each new resolver makes itself Current in this stub, so the last one built wins. In the
        /// CMS, Current comes from the service container, and building a resolver does not set it.
        /// </summary>
        public UrlResolver(IContentLoader loader) { _loader = loader; Current = this; }
        public static UrlResolver Current { get; set; }

        public virtual string GetUrl(ContentReference contentLink) => GetUrl(contentLink, null);

        public virtual string GetUrl(ContentReference contentLink, string language) => GetUrl(contentLink, language, new UrlResolverArguments());

        public virtual string GetUrl(ContentReference contentLink, string language, UrlResolverArguments args)
        {
            var culture = string.IsNullOrEmpty(language) ? null : new CultureInfo(language);
            if (!_loader.TryGet(contentLink, culture, out IContent content)) return null;
            if (content is MediaData) return "/globalassets/" + content.ContentGuid.ToString("N") + "/" + content.Name;
            var start = EPiServer.Web.SiteDefinition.Current?.StartPage;
            var segments = new List<string>();
            for (var current = content; current is not null && current.ContentLink.ID != start?.ID && current.ContentLink.ID != ContentReference.RootPage.ID;)
            {
                segments.Insert(0, (current as ContentBase)?.URLSegment ?? current.Name.ToLowerInvariant().Replace(' ', '-'));
                if (!_loader.TryGet(current.ParentLink, culture, out IContent parent)) break;
                current = parent;
            }
            var prefix = string.IsNullOrEmpty(language) ? "/" : "/" + language + "/";
            var url = prefix + string.Join("/", segments) + (segments.Count > 0 ? "/" : string.Empty);
            // In edit mode this stub only adds query parameters to the public URL, while the CMS
            // builds edit URLs under its UI path.
            return args?.ContextMode == EPiServer.Web.ContextMode.Edit ? url + "?epieditmode=true&id=" + contentLink : url;
        }

        public virtual RoutedContentData Route(UrlBuilder url, RouteArguments args)
        {
            var path = url.Path.Trim('/');
            var parts = path.Length == 0 ? new List<string>() : path.Split('/').ToList();
            CultureInfo culture = null;
            if (parts.Count > 0 && CultureInfo.GetCultures(CultureTypes.AllCultures).Any(c => c.Name.Length > 0 && c.Name.Equals(parts[0], StringComparison.OrdinalIgnoreCase)))
            {
                culture = new CultureInfo(parts[0]);
                parts.RemoveAt(0);
            }
            var start = EPiServer.Web.SiteDefinition.Current?.StartPage;
            if (ContentReference.IsNullOrEmpty(start) || !_loader.TryGet(start, culture, out IContent current)) return null;
            foreach (var part in parts)
            {
                current = _loader.GetChildren<IContent>(current.ContentLink, culture)
                    .FirstOrDefault(c => string.Equals((c as ContentBase)?.URLSegment ?? c.Name.ToLowerInvariant().Replace(' ', '-'), part, StringComparison.OrdinalIgnoreCase));
                if (current is null) return null;
            }
            return new RoutedContentData { Content = current };
        }
    }
}

namespace EPiServer.DataAbstraction
{
    public class ContentType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string LocalizedName => DisplayName ?? Name;
        public Type ModelType { get; set; }
    }

    public interface IContentTypeRepository
    {
        IEnumerable<ContentType> List();
        ContentType Load(int id);
        ContentType Load(Type modelType);
    }

    public class LanguageBranch
    {
        public LanguageBranch(CultureInfo culture) { Culture = culture; }
        public CultureInfo Culture { get; }
        public string LanguageID => Culture.Name;
        public string Name => Culture.NativeName;
        public bool Enabled { get; set; } = true;
    }

    public interface ILanguageBranchRepository
    {
        IList<LanguageBranch> ListEnabled();
        IList<LanguageBranch> ListAll();
    }

    public class InMemoryLanguageBranchRepository : ILanguageBranchRepository
    {
        public List<LanguageBranch> Languages { get; } = new();
        public IList<LanguageBranch> ListEnabled() => Languages.Where(l => l.Enabled).ToList();
        public IList<LanguageBranch> ListAll() => Languages;
    }
}

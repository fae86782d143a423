/*
 * Seeds the example host's site into the host CMS stand-in: a start page and pages in English and
 * Swedish, some without SEO title or description, and an image.
 */
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using EPiServer;
using EPiServer.Core;
using EPiServer.DataAbstraction;
using EPiServer.DataAccess;
using EPiServer.Security;
using EPiServer.Web;
using Talrinix.Optimizely.AIAssistant;

namespace ExampleHost;

public class SitePage : PageData
{
    [Display(Name = "Heading")]
    [AIUseToAnalyzeContent]
    public virtual string Heading { get; set; }
    [UIHint(AIHint.Textarea)]
    public virtual string Teaser { get; set; }
    [Display(Name = "Main body")]
    [AIUseToAnalyzeContent]
    public virtual XhtmlString MainBody { get; set; }
    public virtual string MetaTitle { get; set; }
    public virtual string MetaDescription { get; set; }
    public virtual string MetaKeywords { get; set; }
    public virtual string AssistantInstructions { get; set; }

    public string Render()
    {
        static string Encode(string text) => System.Net.WebUtility.HtmlEncode(text ?? "");
        return $"<!DOCTYPE html><html lang=\"{Language?.Name}\"><head><meta charset=\"utf-8\"><title>{Encode(MetaTitle ?? Name)}</title>" +
            $"<meta name=\"description\" content=\"{Encode(MetaDescription)}\"></head><body><main><h1>{Encode(Heading)}</h1><p>{Encode(Teaser)}</p>{MainBody}</main></body></html>";
    }
}

public class ImageFile : ImageData
{
    [AIUseToAnalyzeContent]
    public virtual string AltText { get; set; }
    [AIUseToAnalyzeContent]
    public virtual string Description { get; set; }
}

public static class SiteSeed
{
    public static void Seed(IServiceProvider services, string siteUrl, int newsPages = 0)
    {
        var repository = services.GetRequiredService<IContentRepository>();
        var languages = (InMemoryLanguageBranchRepository)services.GetRequiredService<ILanguageBranchRepository>();
        var sites = (InMemorySiteDefinitionRepository)services.GetRequiredService<ISiteDefinitionRepository>();
        var types = services.GetRequiredService<IContentTypeRepository>();
        types.Load(typeof(SitePage));
        types.Load(typeof(ImageFile));
        var en = new CultureInfo("en");
        var sv = new CultureInfo("sv");
        languages.Languages.Add(new LanguageBranch(en));
        languages.Languages.Add(new LanguageBranch(sv));

        ContentReference Save<T>(ContentReference parent, CultureInfo language, Action<T> fill) where T : ContentBase
        {
            var item = repository.GetDefault<T>(parent, language);
            fill(item);
            return repository.Save(item, SaveAction.Publish, AccessLevel.NoAccess).ToReferenceWithoutVersion();
        }
        void Translate(ContentReference link, CultureInfo language, Action<SitePage> fill)
        {
            var page = (SitePage)repository.Get<SitePage>(link, en).CreateWritableClone();
            page.Language = language;
            page.ContentLink = page.ContentLink.ToReferenceWithoutVersion();
            fill(page);
            repository.Save(page, SaveAction.Publish, AccessLevel.NoAccess);
        }

        var root = Save<ContentFolder>(ContentReference.EmptyReference, CultureInfo.InvariantCulture, f => f.Name = "Root");
        ContentReference.RootPage = root;
        var globalAssets = Save<ContentFolder>(root, CultureInfo.InvariantCulture, f => f.Name = "Global assets");
        var start = Save<SitePage>(root, en, p =>
        {
            p.Name = "Home"; p.URLSegment = ""; p.Heading = "Welcome to the Example site";
            p.MetaTitle = "Example site - fresh ideas for sustainable homes";
            p.MetaDescription = "The Example site shows how to plan, build and run a sustainable home, with guides, tools and stories from real homeowners.";
            p.MainBody = new XhtmlString("<p>We help people build homes that last.</p>");
        });
        var siteAssets = Save<ContentFolder>(start, CultureInfo.InvariantCulture, f => f.Name = "Site assets");
        var about = Save<SitePage>(start, en, p =>
        {
            p.Name = "About us"; p.URLSegment = "about-us"; p.Heading = "About the Example team";
            p.Teaser = "We are a small team of builders and writers.";
            p.MainBody = new XhtmlString("<p>We are a small team of builders and writers. We started in 2010. Our goal is homes that use less energy.</p><img src=\"/team.png\">");
        });
        Save<SitePage>(start, en, p =>
        {
            p.Name = "Solar panels"; p.URLSegment = "solar-panels"; p.Heading = "Solar panels for your roof";
            p.MetaTitle = "Solar"; p.MainBody = new XhtmlString("<p>Solar panels turn sunlight into power. They pay back in about ten years.</p>");
        });
        // Optional generated news pages (setting ExampleNewsPages), for trying long scans and large selections.
        if (newsPages > 0)
        {
            var news = Save<SitePage>(start, en, p => { p.Name = "News"; p.URLSegment = "news"; p.Heading = "News"; });
            for (var i = 1; i <= newsPages; i++)
            {
                Save<SitePage>(news, en, p => { p.Name = $"News item {i}"; p.URLSegment = $"news-{i}"; p.Heading = $"News item {i}"; });
            }
        }
        Translate(start, sv, p => { p.Name = "Hem"; p.Heading = "Välkommen till exempelsajten"; p.MetaTitle = "Exempelsajten"; });
        Translate(about, sv, p => { p.Name = "Om oss"; p.Heading = "Om exempelteamet"; p.MainBody = new XhtmlString("<p>Vi är ett litet team av byggare och skribenter.</p>"); });

        var site = new SiteDefinition
        {
            Name = "Example",
            SiteUrl = new Uri(siteUrl),
            StartPage = start,
            SiteAssetsRoot = siteAssets,
            GlobalAssetsRoot = globalAssets,
            Hosts = { new HostDefinition { Name = new Uri(siteUrl).Authority, Url = new Uri(siteUrl) }, new HostDefinition { Name = "*" } }
        };
        sites.Sites.Add(site);
        SiteDefinition.Current = site;
    }
}

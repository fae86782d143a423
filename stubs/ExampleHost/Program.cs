/*
 * STAND-IN example host: plays the part of the CMS site that installs the add-on. It registers the
 * host CMS stand-in's services, calls the add-on's start as a site would, runs the initializable
 * modules and seeds a small two-language site. Users come from the X-Test-User and X-Test-Roles
 * request headers (see TestUserHandler).
 */
using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Data.Cache;
using EPiServer.Data.Dynamic;
using EPiServer.DataAbstraction;
using EPiServer.Framework.Blobs;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell.Modules;
using EPiServer.Shell.ObjectEditing;
using EPiServer.Web;
using EPiServer.Web.Routing;
using ExampleHost;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.Extensions.Options;
using Talrinix.Optimizely.AIAssistant;

var builder = WebApplication.CreateBuilder(args);
var services = builder.Services;
var addOn = typeof(ServiceCollectionExtension).Assembly;

// The host CMS stand-in's services.
var content = new InMemoryContentStore();
services.AddSingleton(content);
services.AddSingleton<IContentLoader>(content);
services.AddSingleton<IContentRepository>(content);
services.AddSingleton<IContentVersionRepository>(content);
services.AddSingleton<IContentEvents>(content);
services.AddSingleton<IContentTypeRepository>(content);
services.AddSingleton<ISiteDefinitionRepository, InMemorySiteDefinitionRepository>();
services.AddSingleton<ILanguageBranchRepository, InMemoryLanguageBranchRepository>();
services.AddSingleton<UrlResolver>();
services.AddSingleton<TemplateResolver>();
services.AddSingleton<UIPathResolver>();
services.AddSingleton(DynamicDataStoreFactory.Instance);
services.AddSingleton<IDatabaseExecutor, InMemoryDatabaseExecutor>();
services.AddSingleton<CacheProvider>();
services.AddSingleton<IBlobFactory, InMemoryBlobFactory>();
services.AddSingleton<MetadataHandlerRegistry>();
services.AddSingleton(sp => sp.GetRequiredService<IOptions<ProtectedModuleOptions>>().Value);
services.AddHttpContextAccessor();
services.AddServiceConfigurations(addOn);
services.AddAuthentication(TestUserHandler.Scheme).AddScheme<Microsoft.AspNetCore.Authentication.AuthenticationSchemeOptions, TestUserHandler>(TestUserHandler.Scheme, null);

// The add-on's start, as a site calls it.
services.AddAIAssistant();
services.AddSEOManager();
services.AddAIAssistantToTinyMCE();
services.AddEmbeddedInstructionStore(typeof(Program).Assembly, "ExampleHost");
services.RegisterMcpToolType(typeof(ContentTools), ToolScope.Chat);
services.AddControllersWithViews().AddApplicationPart(addOn)
    .ConfigureApplicationPartManager(parts => parts.ApplicationParts.Add(new CompiledRazorAssemblyPart(addOn)));

var app = builder.Build();
ServiceLocator.SetServiceProvider(app.Services);
EPiServer.Logging.LogManager.LoggerFactory = app.Services.GetRequiredService<ILoggerFactory>();
app.Services.GetRequiredService<MetadataHandlerRegistry>().RegisterAssembly(addOn);
new InitializationEngine().Initialize(addOn);
SiteSeed.Seed(app.Services, app.Configuration["SiteUrl"] ?? "http://localhost:5000/", app.Configuration.GetValue("ExampleNewsPages", 0));

app.UseProtectedModuleFiles();
app.MapTinyMceExample();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.MapControllerRoute("default", "{controller}/{action}/{id?}");
app.MapAIAssistantHub();
app.MapGet("/example-sign-in", (HttpContext context, string user, string roles, string returnUrl) =>
{
    context.Response.Cookies.Append("X-Test-User", user);
    context.Response.Cookies.Append("X-Test-Roles", roles ?? "");
    return Results.Redirect(returnUrl ?? "/EPiServer/talrinix.optimizely.aiassistant/admin/editortools");
});
app.AddImageAnalyzer();
// The site's own pages, as a plain page template renders them (the SEO manager previews and checks them).
app.MapFallback((HttpContext context, UrlResolver urls) =>
    urls.Route(new UrlBuilder(context.Request.Path), new RouteArguments())?.Content is SitePage page
        ? Results.Content(page.Render(), "text/html")
        : Results.NotFound());
app.Run();

public partial class Program { }

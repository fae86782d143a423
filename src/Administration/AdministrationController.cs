/*
 * Serves the SEO Manager page to users who meet the SEO Manager access policy. The GET action
 * renders the compiled SeoManager view with a view model. The model's two flags come from the
 * bound options, and its checker settings come from configuration.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Razor.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

[assembly: RazorCompiledItem(typeof(AspNetCoreGeneratedDocument.Views_Talrinix_Optimizely_AIAssistant_Administration_SeoManager), "mvc.1.0.view", "/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml")]

namespace Talrinix.Optimizely.AIAssistant.Administration;

public class AdministrationViewModel
{
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public bool EnableAIForSeoManager { get; set; }
    public bool EnableWcagChecker { get; set; }
    /// <summary>
    /// Filled by WcagCheckerSettings.ToJson from the Talrinix:AIAssistant:WcagChecker section, so
    /// the view receives all checker settings as one JSON string.
    /// </summary>
    public string WcagCheckerSettingsJson { get; set; }
}

/// <summary>
/// Serves the SEO Manager page at the address that the quick-navigator menu links to.
/// </summary>
[Authorize(Policy = AIAssistantPolicies.SeoManagerAccess)]
public class AdministrationController(IOptions<AIAssistantOptions> options, IConfiguration configuration) : Controller
{
    /// <summary>
    /// The {root} segment is matched from the path and is not read by the action.
    /// </summary>
    [HttpGet("{root}/talrinix.optimizely.aiassistant/admin/editortools")]
    public IActionResult SeoManager() => View("/Views/Talrinix.Optimizely.AIAssistant/Administration/SeoManager.cshtml", new AdministrationViewModel
    {
        Title = "SEO & accessibility",
        Subtitle = "Review and improve the SEO fields and accessibility of your pages",
        EnableAIForSeoManager = options.Value.EnableAIForSeoManager,
        EnableWcagChecker = options.Value.EnableWcagChecker,
        WcagCheckerSettingsJson = WcagCheckerSettings.ToJson(configuration.GetSection("Talrinix:AIAssistant:WcagChecker"))
    });
}

/*
 * Forwards editor suggestion and statistics requests to a remote AI service and relays its JSON
 * back. Suggest resolves a prompt shortcut first and answers JavaScript shortcuts locally. When
 * the text is empty or a translate marker, it looks for the same property's value in another
 * language branch and turns it into a translate instruction. Placeholders in the text and prompt
 * are then filled from the content, first through ordered IPlaceholderResolver instances and then
 * by a direct property read. Configuration and the property's attribute complete an
 * AiSuggestionRequest, and AddAuth puts a fresh bearer token on the client before the post.
 */
using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.ServiceLocation;
using Talrinix.Optimizely.AIAssistant.Models;
using Talrinix.Optimizely.AIAssistant.Services;
using Talrinix.Optimizely.AIAssistant.Shortcuts;
using EPiServer.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant;

/// <summary>
/// Proxies editor requests to the remote AI service. The HttpClient is per controller instance, over
/// HelperService's shared handler, and its base address comes from configuration, falling back to
/// HelperService.DefaultApiUrl when the setting is missing or empty.
/// </summary>
public class ApiController : Controller
{
    private readonly ILogger logger = LogManager.GetLogger();

    /// <summary>
    /// AddAuth sets this client's default Authorization header, so the token stays on every later
    /// request from the same controller instance, Stats included.
    /// </summary>
    private readonly HttpClient client;
    private readonly IContentLoader contentLoader;
    private readonly IConfiguration configuration;
    private readonly TokenService tokenService;
    private readonly IContentVersionRepository contentVersionRepository;
    private readonly IAssistantInstructionsResolver instructionsResolver;


    public ApiController(IContentLoader contentLoader, IConfiguration configuration, TokenService tokenService, IContentVersionRepository contentVersionRepository, IAssistantInstructionsResolver instructionsResolver)
    {
        this.contentLoader = contentLoader;
        this.configuration = configuration;
        this.tokenService = tokenService;
        this.contentVersionRepository = contentVersionRepository;
        this.instructionsResolver = instructionsResolver;
        var apiUrl = configuration["Talrinix:AIAssistant:ApiUrl"];
        if (string.IsNullOrEmpty(apiUrl)) apiUrl = HelperService.DefaultApiUrl;
        // Passing false as disposeHandler means disposing this client leaves
        // HelperService.SharedHandler usable by other instances.
        client = new(HelperService.SharedHandler, false) { BaseAddress = new(apiUrl!) };
    }

    public async Task<ContentResult> Index()
    {
        return Content("Hello AI World");
    }

    [HttpGet]
    public async Task<ContentResult> Test()
    {
        return Content("Hello AI World TEST");
    }

    [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
    [HttpPost]
    public async Task<IActionResult> Suggest([FromBody] RequestModel json)
    {
        logger.Debug("AIAssistant: Incoming request " + JsonSerializer.Serialize(json));
        
        // The id is filled in before anything else so that the logs, the JWT and the fallback
        // error text all carry the same value.
        json.CorrelationId ??=Guid.NewGuid().ToString();
        var text = json.Text;
        var lang = json.Lang;
        var contentId = json.ContentId ?? "";
        var propname = json.PropName ?? "";
        // Without a Lang value the request thread's culture is used; an unknown culture name makes
        // the CultureInfo constructor throw.
        var currentCulture = Thread.CurrentThread.CurrentCulture;
        if (!string.IsNullOrEmpty(lang))
        {
            currentCulture = new CultureInfo(lang);
        }

        IPromptShortcut? shortcutInstance = null;
        var translateInstruction = "";

        try
        {
            // A shortcut equal to the culture's English name is treated as a translate request;
            // for example, lang "de" gives "German", and a shortcut of "German" becomes
            // TranslatePromptShortcut.GetName.
            if (currentCulture.EnglishName == json.Shortcut)
            {
                json.Shortcut = TranslatePromptShortcut.GetName;
            }
            (text, shortcutInstance) = HelperService.CheckShortcuts(json.Shortcut, contentId, currentCulture, propname,
                text.Trim(), json.IsHtml, contentLoader);
            // JavaScript shortcuts end the request here: the rewritten text and the script go to
            // the browser, and the remote service is never called.
            if (shortcutInstance is IJavascriptPromptShortcut jsshortcut)
            {
                return Json(new
                {
                    text = text,
                    js = jsshortcut.Javascript,
                    error = "",
                    translate = false
                });
            }
        }
        catch (NoInputException e)
        {
            // The exception message becomes the error field and the remote service is not
            // contacted.
            return Json(new
            {
                text = "",
                error = e?.Message,
                translate = false
            });
        }
        // Tags and encoded characters are stripped before the marker check, so input such as
        // "<p>#TRANSLATE</p>" still counts as the translate marker.
        var cleanText = HelperService.RemoveEncodedChars(HelperService.RemoveHtmlTags(text)).TrimStart();

        if (string.IsNullOrWhiteSpace(text) || cleanText == "#TRANSLATE" || cleanText == "#[TRANSLATE]")
        {
            // A source value is only searched for when both a content id and a property name were
            // sent and the content loads.
            if (!string.IsNullOrEmpty(contentId) && !string.IsNullOrEmpty(propname) && contentLoader.TryGet(new ContentReference(contentId), out IContent mastercontent))
            {
                var cultures = GetCultures(mastercontent);
                foreach (var culture in cultures)
                {
                    // The current language is skipped; because GetCultures yields the master
                    // branch first, the master's value wins whenever it is non-empty.
                    if (culture.EnglishName != currentCulture.EnglishName)
                    {
                        if (contentLoader.TryGet<IContent>(new ContentReference(contentId).ToReferenceWithoutVersion(), culture, out var pageData))
                        {
                            // String properties are read directly and XhtmlString properties are
                            // rendered to HTML; any other type yields null and that language is
                            // passed over.
                            var value = pageData.Property[propname].Value as string;
                            if (value == null)
                            {
                                value = (pageData.Property[propname].Value as XhtmlString)?.ToHtmlString();
                            }
                            if (!string.IsNullOrEmpty(value))
                            {
                                // For example, a master in English edited in Swedish gives:
                                // translate from English to Swedish: "…source value…".
                                translateInstruction = $"translate from {culture.EnglishName} to {currentCulture.EnglishName}: \"{value}\"";
                                break;
                            }

                        }
                    }
                }
            }
            // With no source value found, a shortcut's EmptyMessage is reported before the generic
            // empty-prompt error; an explicit prompt lets the empty text go through.
            if (string.IsNullOrEmpty(translateInstruction))
            {
                if (!string.IsNullOrEmpty(shortcutInstance?.EmptyMessage))
                {
                    return Json(new
                    {
                        text = "",
                        error = shortcutInstance?.EmptyMessage,
                        translate = false
                    });
                }

                if (string.IsNullOrWhiteSpace(json.Prompt))
                {
                    return Json(new
                    {
                        text = "",
                        error = "Sorry, the input is empty, please enter a prompt starting with #",
                        translate = false
                    });
                }
                
            }

            // Only without a prompt does the instruction replace the text, as "#" plus the
            // instruction; with a prompt, the text is left as it was.
            if (string.IsNullOrWhiteSpace(json.Prompt))
            {
                text = "#" + translateInstruction;
            }
        }
      
        // Placeholders without a resolved value are dropped by PopulateWithTextFromContent, so
        // they stay literally in the text.
        var placeholders = HelperService.FindPlaceHolders(text);
        placeholders = PopulateWithTextFromContent(placeholders, contentId, currentCulture, propname, text, json.IsHtml);
        text = ReplacePlaceHolders(placeholders, text);
        
        if (!string.IsNullOrWhiteSpace(json.Prompt))
        {
            // The prompt gets the same placeholder pass as the text, against the same content and
            // culture.
            var promptPlaceholders = HelperService.FindPlaceHolders(json.Prompt);
            promptPlaceholders = PopulateWithTextFromContent(promptPlaceholders, contentId, currentCulture, propname, json.Prompt, json.IsHtml);
            json.Prompt = ReplacePlaceHolders(promptPlaceholders, json.Prompt);
        }

        var referringUrl = SiteDefinition.Current.SiteUrl.ToString();
        var sites = HelperService.GetSites(currentCulture);
        var attribute = HelperService.GetAttribute(contentLoader, contentId, currentCulture, propname);
        // A model set on the property's attribute overrides the configured AIModel.
        var model = attribute?.Model ?? configuration["Talrinix:AIAssistant:AIModel"];
        var clientkey = configuration["Talrinix:AIAssistant:ApiKey"];
        var serviceUrl = configuration["Talrinix:AIAssistant:ServiceUrl"];
        var providerName = configuration["Talrinix:AIAssistant:ProviderName"];
        var useApiKeyForImageOnly = configuration.GetValue<bool>("Talrinix:AIAssistant:UseApiKeyForImageOnly");
        // GetValue<bool> returns false when the key is missing, so the API key is sent unless this
        // flag is set to true.
        if (useApiKeyForImageOnly)
        {
            clientkey = null;
        }
        var name = configuration["Talrinix:AIAssistant:AccountName"];
        name = string.IsNullOrEmpty(name) ? "demouser" : name;

        // Instructions from the property's attribute take precedence over the resolver's.
        var assistantInstructions = attribute?.AssistantInstructions ?? instructionsResolver.GetInstructions();

        var version = typeof(ApiController).Assembly.GetName().Version?.ToString(4);

        var requestModel = new AiSuggestionRequest
        {
            CorrelationId = json.CorrelationId,
            Language = lang,
            Text = text,
            Prompt = json.Prompt,
            Clientkey = clientkey,
            Model = model,
            ReferringUrl = referringUrl,
            Sites = sites,
            UserName = name,
            PluginVersion = version,
            AssistantInstructions = assistantInstructions,
            MaxTokens = 0,
            IsHtml = json.IsHtml,
            ProviderName = providerName,
            ServiceUrl = serviceUrl,
            Shortcut = shortcutInstance?.Name,
            UI = json.UI
        };

        logger.Trace($"AIAssistant: Sending Request to {client.BaseAddress} ({requestModel.CorrelationId})");
        // This must run before PostAsync, because the token is read from the client's default
        // headers when the request is sent.
        AddAuth(requestModel);
        
        var requestData = new StringContent(JsonSerializer.Serialize(requestModel), Encoding.UTF8, "application/json");
        try
        {
            var response = await client.PostAsync("api/AiSuggestion", requestData);

            var appDataJson = await response.Content.ReadAsStringAsync();
            // Success and failure bodies are both returned verbatim; only the log level differs,
            // and the remote status code is not passed on.
            if (response.IsSuccessStatusCode)
            {
                logger.Trace("AIAssistant: Result " + appDataJson);
                return Content(appDataJson);
            }
            logger.Error("AIAssistant: Error " + appDataJson);

            return Content(appDataJson);
        }
        catch (Exception e)
        {
            logger.Error("AIAssistant: Error " + e.Message, e);
            // Transport failures still answer with status 200, and the editor sees the message and
            // correlation id in the text field.
            return StatusCode(200, new
            {
                text = $"Ooops, can not contact the assistant, reason: {e.Message} ({json.CorrelationId})",
                error = false,
                errormessage = e.StackTrace
            });
        }
    }

    [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
    [HttpPost]
    public async Task<IActionResult> Stats([FromBody] StatsSuggestionRequest requestModel)
    {
        // The body goes to api/AiStats without a new token, the reply is returned whatever its
        // status, and exceptions propagate to the caller.
        logger.Trace($"AIAssistant: Sending Stats Request to {client.BaseAddress} " + JsonSerializer.Serialize(requestModel));

        var requestData = new StringContent(JsonSerializer.Serialize(requestModel), Encoding.UTF8, "application/json");
        var response = await client.PostAsync("api/AiStats", requestData);
        var appDataJson = await response.Content.ReadAsStringAsync();
        return Content(appDataJson);
    }
    /// <summary>
    /// Yields the master branch of the most recently saved master version first, then each other
    /// language branch once, newest save first; it runs lazily, so a caller's break stops further
    /// CultureInfo creation.
    /// </summary>
    private IEnumerable<CultureInfo> GetCultures(IContent content)
    {
        var versions = contentVersionRepository.List(content.ContentLink.ToReferenceWithoutVersion());
        
        var masterVersion = versions.OrderByDescending(x => x.Saved).FirstOrDefault(version => version.IsMasterLanguageBranch);
        if (!string.IsNullOrEmpty(masterVersion?.LanguageBranch))
        {
            logger.Debug($"Found lang '{masterVersion.LanguageBranch}' as master lang on '{content.Name}'");
            yield return new CultureInfo(masterVersion.LanguageBranch);
        }

        var filtercultures = versions.OrderByDescending(x => x.Saved).Where(version => !version.IsMasterLanguageBranch).Select(v => v.LanguageBranch).Distinct();
        if (filtercultures != null && filtercultures.Any())
        {
            foreach (var culture in filtercultures)
            {
                logger.Debug($"Found lang '{culture}' as lang on '{content.Name}'");
                yield return new CultureInfo(culture);
            }
        }


    }

    private void AddAuth(IAIRequest req)
    {
        // The token embeds the correlation id, the referring site URL and the user name, which
        // falls back to "demouser".
        var jwt = tokenService.GenerateToken(req.CorrelationId, req.ReferringUrl, req.UserName ?? "demouser", 3);
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", jwt);

    }

    private string ReplacePlaceHolders(IEnumerable<KeyValuePair<string, string>> propertiesToReplace, string text)
    {

        foreach (var keyValue in propertiesToReplace)
        {
            // Each value is wrapped in double quotes; for example, key "::Title::" with value
            // Hello turns Summarize ::Title:: into Summarize "Hello".
            text = text.Replace(keyValue.Key, "\"" + keyValue.Value + "\"");
        }
        return text;

    }

    private IEnumerable<KeyValuePair<string, string>> PopulateWithTextFromContent(IEnumerable<KeyValuePair<string, string>> propertiesToReplace, string contentid, CultureInfo currentCulture,string propname, string text, bool isHtml = false)
    {
        // Nothing is yielded when there are no placeholders or the content cannot be loaded in the
        // current culture; evaluation is lazy.
        if (propertiesToReplace.Any() && contentLoader.TryGet(new ContentReference(contentid), currentCulture, out IContent currentContent))
        {
            // Resolvers run in ascending SortOrder and the first non-empty result wins.
            var resolvers = ServiceLocator.Current.GetAllInstances<IPlaceholderResolver>().OrderBy(r => r.SortOrder);
            foreach (var propertyToReplace in propertiesToReplace)
            {
                var key = propertyToReplace.Key;
                // A key such as "::Title::" is stripped to "Title" for the property lookup, while
                // the full key remains what gets replaced in the text.
                var placeholder = key.Replace("::", "");
                var keyValuePair = GetPropertyFromContent(resolvers, key, placeholder, currentContent, currentCulture, propname, text, isHtml);
                // Misses come back as a pair with null key and value and are left out.
                if (keyValuePair.Value != null)
                {
                    yield return keyValuePair;
                }
            }
        }
    }
    /// <summary>
    /// Asks each resolver in order, then reads the property directly only for names without ":";
    /// for example, "Title" is looked up but "Parent:Title" is not.
    /// </summary>
    private KeyValuePair<string, string> GetPropertyFromContent(IEnumerable<IPlaceholderResolver> resolvers, string placeholder, string value, IContent currentContent, CultureInfo currentCulture, string currentPropname, string text, bool isHtml)
    {
        foreach (var resolver in resolvers)
        {
            var contentValue = resolver.ReplacePlaceholder(placeholder, value, currentContent, currentCulture, currentPropname, text, isHtml);
            if (!string.IsNullOrEmpty(contentValue))
            {
                return new(placeholder, contentValue);
            }
        }

        if (!value.Contains(":"))
        {
            var contentValue = HelperService.GetContentFromObject(currentContent, value, isHtml);
            if (!string.IsNullOrEmpty(contentValue))
            {
                return new(placeholder, contentValue);
            }
        }

        // The null pair is the miss signal that PopulateWithTextFromContent filters on.
        return new(null, null);


    }
}

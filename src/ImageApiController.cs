/*
 * Provides the editor's HTTP endpoints for AI images. Init, Generate and Variations build JSON
 * requests and post them to a remote AI service through an HttpClient whose base address comes
 * from configuration. Fetch and FetchImage import a chosen image as a CMS asset through
 * IAssetService, and FetchImage also renders HTML for it through the TinyMCE template resolver.
 * Each request action takes model, style and size from the property's attribute when present, then
 * from configuration, then from fixed defaults. It uses ApiKeyImage and falls back to ApiKey.
 * Image URLs pass a host check before they are imported or downloaded.
 */
using Talrinix.Optimizely.AIAssistant.Models;
using Talrinix.Optimizely.AIAssistant.Services;
using EPiServer;
using EPiServer.Core;
using EPiServer.Logging;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using System.Globalization;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Talrinix.Optimizely.AIAssistant
{
    /// <summary>
    /// Represents the API controller for handling image-related operations using AI.
    /// </summary>
    public class ImageApiController : Controller
    {
        /// <summary>
        /// Used both for calls to the AI service and for downloading source images in Variations.
        /// </summary>
        private readonly HttpClient client;
        private readonly IAssetService assetService;
        private readonly IContentLoader? contentLoader;
        private readonly IConfiguration configuration;
        private readonly TokenService? tokenService;
        private readonly IContentVersionRepository contentVersionRepository;
        private readonly IAITinyMceTemplateResolver aiTinyMceTemplateResolver;
        private readonly IHttpContextAccessor httpContextAccessor;
        /// <summary>
        /// Each action writes its informational and error messages through this logger.
        /// </summary>
        private readonly ILogger logger = LogManager.GetLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageApiController"/> class.
        /// </summary>
        /// <param name="assetService">The asset service for accessing and manipulating assets.</param>
        /// <param name="contentLoader">The content loader for accessing and retrieving content.</param>
        /// <param name="configuration">The configuration for accessing application settings.</param>
        /// <param name="tokenService">The token service for generating and validating tokens.</param>
        /// <param name="contentVersionRepository">The repository for accessing content versions.</param>
        public ImageApiController(IAssetService assetService, IContentLoader? contentLoader, IConfiguration configuration, TokenService? tokenService, IContentVersionRepository contentVersionRepository, IAITinyMceTemplateResolver aiTinyMceTemplateResolver, IHttpContextAccessor httpContextAccessor)
        {
            this.assetService = assetService;
            this.contentLoader = contentLoader;
            this.configuration = configuration;
            this.tokenService = tokenService;
            this.contentVersionRepository = contentVersionRepository;
            this.aiTinyMceTemplateResolver = aiTinyMceTemplateResolver;
            this.httpContextAccessor = httpContextAccessor;

            // A missing or empty ApiUrl falls back to HelperService.DefaultApiUrl, so BaseAddress
            // is always set.
            var baseAddress = configuration["Talrinix:AIAssistant:ApiUrl"];

            if (string.IsNullOrEmpty(baseAddress))
            {
                baseAddress = HelperService.DefaultApiUrl;
            }

            // Passing false means disposing this client does not dispose
            // HelperService.SharedHandler, which other clients share.
            client = new HttpClient(HelperService.SharedHandler, false) { BaseAddress = new Uri(baseAddress) };
        }

        /// <summary>
        /// Retrieves the content associated with the index.
        /// </summary>
        /// <returns>A task representing the asynchronous operation. The task result contains a <see cref="ContentResult"/> object representing the content.</returns>
        [AllowAnonymous]
        public async Task<ContentResult> Index()
        {
            // Returns fixed text and touches no services, so it answers even when the AI
            // configuration is absent.
            return Content("Hello AI World");
        }

        /// <summary>
        /// Executes a test HTTP GET request.
        /// </summary>
        /// <returns>A task representing the asynchronous operation. The task result contains a <see cref="ContentResult"/> object representing the response.</returns>
        [HttpGet]
        [AllowAnonymous]
        public async Task<ContentResult> Test()
        {
            // Like Index, this reads no state and only answers GET requests.
            return Content("Hello AI World TEST");
        }

        /// <summary>
        /// Fetches a content result asynchronously.
        /// </summary>
        /// <param name="assetsChosen">The image request model.</param>
        /// <returns>The content result.</returns>
        [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
        [HttpPost]
        public async Task<ContentResult> Fetch([FromBody] ImageRequest assetsChosen)
        {
            // Fetch imports the chosen image and returns the new content's ID as plain text.
            logger.Information($"FetchCR: url: {assetsChosen.Path}  {assetsChosen.Name}");

            try
            {
                // A URL whose host is not allowed becomes an exception here, so the caller gets a
                // 500 response before any download happens.
                if (!IsImageHostAllowed(assetsChosen.Path)) throw new Exception("Could not download image");
                // The request's ContentId becomes the ContentReference passed to AddAssetAsync
                // together with the whole request.
                var result = await assetService.AddAssetAsync(new ContentReference(assetsChosen.ContentId), assetsChosen);
                logger.Information($"FetchCF: return id: {result.ID}");
                return Content(result.ID.ToString() ?? "");
            }
            catch (Exception ex)
            {
                // On any failure the status is set to 500, and the body carries the message
                // followed by the stack trace inside an HTML comment.
                Response.StatusCode = 500;
                logger.Error(ex.Message, ex);
                return Content(ex.Message + " <!-- " + ex.StackTrace + " -->");
            }
        }

        /// <summary>
        /// This method, FetchImage, is an API endpoint for fetching an image and converting it into an HTML template.
        /// </summary>
        /// <param name="assetsChosen">The image request object that contains information about the image to be fetched.</param>
        /// <returns>The HTML template generated from the fetched image.</returns>
        [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
        [HttpPost]
        public async Task<ContentResult> FetchImage([FromBody] ImageRequest assetsChosen)
        {
            // FetchImage performs the same host check and import as Fetch, then returns HTML for
            // the new asset instead of its ID.
            logger.Information($"FetchCR: url: {assetsChosen.Path}  {assetsChosen.Name}");

            try
            {
                if (!IsImageHostAllowed(assetsChosen.Path)) throw new Exception("Could not download image");
                var result = await assetService.AddAssetAsync(new ContentReference(assetsChosen.ContentId), assetsChosen);
                logger.Information($"FetchCR: return id: {result.ID}");

                // GetHtml receives the new asset, the page id, the property name, the language and
                // 0.
                var htmlToReturn = aiTinyMceTemplateResolver.GetHtml(result, assetsChosen.ContentId, assetsChosen.PropName, assetsChosen.Language, 0);
                logger.Information("Fetch: AI TinyMceTemplateResolver return html : " + htmlToReturn);
                return Content(htmlToReturn);
            }
            catch (Exception ex)
            {
                Response.StatusCode = 500;
                logger.Error(ex.Message, ex);
                return Content(ex.Message + " <!-- " + ex.StackTrace + " -->");
            }
        }

        /// <summary>
        /// Initializes the AI image assistant.
        /// </summary>
        /// <param name="model">The request model.</param>
        [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
        [HttpPost]
        public async Task<IActionResult> Init([FromBody] RequestModel model)
        {
            // Init sends the service its opening request, including the site URL, site list, model
            // and default image size.
            var currentSiteUrl = EPiServer.Web.SiteDefinition.Current.SiteUrl.ToString();
            var siteModels = HelperService.GetSites(Thread.CurrentThread.CurrentCulture);

            // Lang must be a valid culture name; this runs before the try block, so a bad name
            // escapes as an exception rather than the fallback reply.
            var currentAttr = HelperService.GetAttribute(contentLoader, model.ContentId, new CultureInfo(model.Lang), model.PropName);

            // Precedence is the property attribute, then configuration, then "dall-e-3".
            var imageModel = currentAttr?.ImageModel ?? configuration["Talrinix:AIAssistant:ImageModel"] ?? "dall-e-3";
            // An image-specific key takes priority; an empty or missing one falls back to the
            // general ApiKey.
            var key = configuration["Talrinix:AIAssistant:ApiKeyImage"];

            if (String.IsNullOrEmpty(key))
            {
                key = configuration["Talrinix:AIAssistant:ApiKey"];
            }

            var account = configuration["Talrinix:AIAssistant:AccountName"];

            // Produces a four-part version string from the assembly containing ApiController, or
            // null when that assembly has no version.
            var pluginVersion = typeof(ApiController).Assembly.GetName().Version?.ToString(4);

            // ImageSize defaults to "1792x1024" when the attribute is absent or its size is empty.
            var resultToSend = new AiImageInitRequest
            {
                CorrelationId = model.CorrelationId,
                Clientkey = key,
                Model = imageModel,
                ReferringUrl = currentSiteUrl,
                Sites = siteModels,
                UserName = account,
                PluginVersion = pluginVersion,
                UI = model.UI,
                Language = model.Lang,
                ImageSize = !string.IsNullOrEmpty(currentAttr?.ImageGenerationSize) ?
                    currentAttr?.ImageGenerationSize :
                    "1792x1024",
            };

            // The service's body is passed through with status 200 whatever the remote status was.
            // A thrown exception also yields 200, with an explanatory message object whose error
            // flag is false.
            try
            {
                var content = new StringContent(JsonSerializer.Serialize(resultToSend), Encoding.UTF8, "application/json");
                var response = await client.PostAsync("api/AiImageInit", content);
                var result = await response.Content.ReadAsStringAsync();
                return StatusCode(200, result);
            }
            catch (Exception ex)
            {
                logger.Error("AIAssistant: Error " + ex.Message, ex);
                var result = new
                {
                    id = model.CorrelationId,
                    version = pluginVersion,
                    content = $"Ooops, can not contact the assistant, reason: {ex.Message} ({model.CorrelationId})",
                    error = false
                };
                return StatusCode(200, result);
            }
        }

        /// <summary>
        /// Generates an image based on the provided model.
        /// </summary>
        /// <param name="model">The model containing the parameters for image generation.</param>
        /// <returns>The generated image as an IActionResult.</returns>
        [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
        [HttpPost]
        public async Task<IActionResult> Generate([FromBody] RequestModel model)
        {
            // Generate uses the same lookups as Init but defaults the style to "vivid" and the
            // size to "1024x1024".
            var currentAttr = HelperService.GetAttribute(contentLoader, model.ContentId, new CultureInfo(model.Lang), model.PropName);
            var currentSiteUrl = EPiServer.Web.SiteDefinition.Current.SiteUrl.ToString();
            var siteModels = HelperService.GetSites(Thread.CurrentThread.CurrentCulture);

            var imageModel = currentAttr?.ImageModel ?? configuration["Talrinix:AIAssistant:ImageModel"] ?? "dall-e-3";

            var imageStyle = currentAttr?.ImageGenerationStyle ?? configuration["Talrinix:AIAssistant:ImageStyle"] ?? "vivid";
            var key = configuration["Talrinix:AIAssistant:ApiKeyImage"];

            if (String.IsNullOrEmpty(key))
            {
                key = configuration["Talrinix:AIAssistant:ApiKey"];
            }

            var account = configuration["Talrinix:AIAssistant:AccountName"];

            var pluginVersion = typeof(ApiController).Assembly.GetName().Version?.ToString(4);

            var resultToSend = new AiImageGenerationRequest
            {
                Text = model.Text,
                CorrelationId = model.CorrelationId,
                Clientkey = key,
                Model = imageModel,
                ReferringUrl = currentSiteUrl,
                Sites = siteModels,
                UserName = account,
                PluginVersion = pluginVersion,
                UI = model.UI,
                Language = model.Lang,
                ImageSize = !string.IsNullOrEmpty(currentAttr?.ImageGenerationSize) ?
                    currentAttr?.ImageGenerationSize :
                    "1024x1024",
                ImageStyle = imageStyle
            };

            // The post sits outside the try block, so network failures propagate out of the
            // action; only a failure to parse the reply is caught.
            var content = new StringContent(JsonSerializer.Serialize(resultToSend), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("api/AiImageGeneration", content);
            var result = await response.Content.ReadAsStringAsync();

            try
            {
                // The reply must be a JSON array of ImageResult. On success the action returns {
                // prompt, assets }; otherwise it logs the raw body and returns it with status 400.
                var imageResults = JsonSerializer.Deserialize<IEnumerable<ImageResult>>(result);
                return StatusCode(200, new { prompt = model.Text, assets = imageResults });
            }
            catch
            {
                logger.Error(result);

                return StatusCode(400, result);
            }
        }

        /// <summary>
        /// Variations downloads the image at model.Text, encodes it as base64 and asks the service
        /// for variations guided by model.Prompt.
        /// </summary>
        [Authorize(Roles = "AIEditors,WebEditors,WebAdmins")]
        [HttpPost]
        public async Task<IActionResult> Variations([FromBody] AiImagePluginRequest model)
        {
            var currentAttr = HelperService.GetAttribute(contentLoader, model.ContentId, new CultureInfo(model.Lang), model.PropName);
            var siteUrl = EPiServer.Web.SiteDefinition.Current.SiteUrl.ToString();
            var siteModels = HelperService.GetSites(Thread.CurrentThread.CurrentCulture);
            var aiModel = currentAttr?.ImageModel ?? configuration["Talrinix:AIAssistant:ImageModel"] ?? "dall-e-3";
            var imageStyle = currentAttr?.ImageGenerationStyle ?? configuration["Talrinix:AIAssistant:ImageStyle"];
            var key = configuration["Talrinix:AIAssistant:ApiKeyImage"];
            if (String.IsNullOrEmpty(key))
            {
                key = configuration["Talrinix:AIAssistant:ApiKey"];
            }
            var account = configuration["Talrinix:AIAssistant:AccountName"];
            // Same four-part version string as in Init and Generate.
            var pluginVersion = typeof(ApiController).Assembly.GetName().Version?.ToString(4);

            // Downloading happens before the request is built, so a disallowed host or failed
            // download throws out of the action.
            var imageBase64String = await DownloadImageAndConvertToBase64Async(model.Text);

            var resultToSend = new AiImageVariationRequest
            {
                Base64Image = imageBase64String,
                CorrelationId = model.CorrelationId,
                Clientkey = key,
                Model = aiModel,
                ReferringUrl = siteUrl,
                Sites = siteModels,
                UserName = account,
                PluginVersion = pluginVersion,
                UI = model.UI,
                Language = model.Lang,
                ImageSize = currentAttr?.ImageGenerationSize,
                Prompt = model.Prompt
            };

            var content = new StringContent(JsonSerializer.Serialize(resultToSend), Encoding.UTF8, "application/json");
            // The leading slash resolves against the root of BaseAddress's host, whereas the
            // relative "api/..." paths used elsewhere resolve under BaseAddress's path.
            var response = await client.PostAsync("/api/AiImageVariations", content);
            var result = await response.Content.ReadAsStringAsync();
            // A success status with an unparsable body still returns 200 with the raw text, while
            // a non-success status returns 400 with the body.
            if (response.IsSuccessStatusCode)
            {
                try
                {
                    var imageResults = JsonSerializer.Deserialize<IEnumerable<ImageResult>>(result);
                    return StatusCode(200, new { prompt = model.Text, assets = imageResults });
                }
                catch
                {
                    return StatusCode(200, result);
                }
            }
            else
            {
                logger.Error(result);
                return StatusCode(400, result);
            }
        }

        /// <summary>
        /// Returns the image at the URL as a base64 string. Edit-mode CMS URLs are first rewritten
        /// to the content's public URL so the download does not depend on edit mode.
        /// </summary>
        private async Task<string> DownloadImageAndConvertToBase64Async(string url)
        {
            // Fix EPiServer image URL to prepare for convert base64 then send to API
            if (url.Contains("?epieditmode=false"))
            {
                string pattern = @"(https?://[^/]+).*?,(\d+)\?";
                Match match = Regex.Match(url, pattern);

                if (match.Success)
                {
                    string domain = match.Groups[1].Value;
                    string contentId = match.Groups[2].Value; // e.g. 187788

                    // The URL can become empty here when no URL is resolved for the content.
                    url = GetExternalAbsoluteUrl(new ContentReference(contentId), domain);
                }   
            }

            // The check runs after the rewrite, so the rewritten URL is the one validated.
            if (!IsImageHostAllowed(url))
            {
                throw new Exception("Could not download image");
            }

            // The absolute URL overrides BaseAddress, and the request goes through the shared
            // handler.
            using var httpRequest = new HttpRequestMessage(HttpMethod.Get, url);
            using var response = await client.SendAsync(httpRequest);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Could not download image");
            }
            // The whole body is buffered in memory before it is encoded.
            return Convert.ToBase64String(await response.Content.ReadAsByteArrayAsync());
        }

        // Only images on this site or at the AI service are fetched.
        private bool IsImageHostAllowed(string url)
        {
            // new Uri requires an absolute URL, so an empty or relative one throws
            // UriFormatException. Authority and Request.Host.Value both include a non-default
            // port, as in "localhost:5001".
            var host = new Uri(url).Authority;
            return host == client.BaseAddress!.Authority || host == EPiServer.Web.SiteDefinition.Current.SiteUrl.Authority || host == httpContextAccessor?.HttpContext?.Request.Host.Value;
        }

        /// <summary>
        /// Builds the content's absolute URL. A resolved absolute URL is returned as is. A relative
        /// path is combined with the current request's scheme and host, or with the captured domain
        /// when there is no request. An empty resolution returns an empty string.
        /// </summary>
        private string GetExternalAbsoluteUrl(ContentReference contentReference, string domain)
        {
            var relativePath = UrlResolver.Current.GetUrl(contentReference);

            if (string.IsNullOrEmpty(relativePath))
            {
                return string.Empty;
            }

            // The leading-slash check comes first because Uri.TryCreate can treat "/path" as an
            // absolute file URI on Unix systems.
            if (!relativePath.StartsWith('/') && Uri.TryCreate(relativePath, UriKind.Absolute, out var absoluteUri))
            {
                return absoluteUri.ToString();
            }

            var request = httpContextAccessor?.HttpContext?.Request;

            if (request is null)
            {
                return HelperService.CombineUrls(domain, relativePath);
            }

            return new Uri(new Uri($"{request.Scheme}://{request.Host.Value}"), relativePath).ToString();
        }
    }
}

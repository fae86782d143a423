/*
 * Builds the request objects sent for image generation and image variation by combining call
 * arguments with AIAssistantOptions and the current site details from HelperService. Most settings
 * fall back from the argument to a configured option, and a few fall back to fixed defaults.
 */
using System.Globalization;
using Talrinix.Optimizely.AIAssistant.Models;
using EPiServer.Core;
using Microsoft.Extensions.Options;

namespace Talrinix.Optimizely.AIAssistant.Services
{
    public class RequestMapper
    {
        /// <summary>
        /// Options value read once at construction and reused for every request this instance
        /// builds.
        /// </summary>
        private readonly AIAssistantOptions options;

        public RequestMapper(IOptions<AIAssistantOptions> options)
        {
            this.options = options.Value;
        }

        public AiImageGenerationRequest CreateAiImageGenerationRequest(
            string correlationId,
            string text,
            string ui,
            string language,
            string providerName,
            string aiModel,
            string aiVisionModel,
            string imageSize,
            string imageStyle,
            string customJson,
            string source =  null)
        {
            // Site URL and site list are looked up on each call for the current culture.
            var referringUrl = HelperService.GetCurrentSiteWithFallback(CultureInfo.CurrentCulture); 
            var sites = HelperService.GetSites(CultureInfo.CurrentCulture);

            var pluginVersion = typeof(AiImageGenerationRequest)
                .Assembly.GetName().Version?.ToString(4);

            var aiRequest = new AiImageGenerationRequest
            {
                Text = text,
                CorrelationId = correlationId,
                Clientkey = options.ApiKey,
                ClientKeyImage = options.ApiKeyImage,
                ServiceUrlImage = options.ServiceUrlImage,
                ProviderName = providerName ?? options.ImageProviderName ?? options.ProviderName,
                ServiceUrl = options.ServiceUrl,
                Model = aiModel ?? options.ImageModel ?? "dall-e-3",
                VisionModel = aiVisionModel ?? options.AIVisionModel,
                ReferringUrl = referringUrl,
                Sites = sites,
                UserName = options.AccountName,
                PluginVersion = pluginVersion,
                UI = ui,
                Source = source,
                Language = language,
                ImageSize = imageSize,
                ImageStyle = imageStyle ?? options.ImageStyle,
                CustomJson = customJson ?? options.CustomJson
            };

            return aiRequest;
        }

        /// <summary>
        /// Every argument after language is optional and defaults to null or false.
        /// </summary>
        public AiImageVariationRequest CreateAiImageVariationRequest(
            string correlationId,
            string text,
            string prompt,
            string ui,
            string language,
            string action = null,
            string providerName = null,
            string aiModel = null,
            string aiVisionModel = null,
            string base64Image = null,
            string imageSize = null,
            string imageStyle = null,
            string customJson = null,
            object json = null,
            bool isAuto = false,
            string source = null
            )
        {
            var referringUrl = HelperService.GetCurrentSiteWithFallback(CultureInfo.CurrentCulture);
            var sites = HelperService.GetSites(CultureInfo.CurrentCulture);

            var pluginVersion = typeof(AiImageGenerationRequest)
                .Assembly.GetName().Version?.ToString(4);

            // Unlike the generation request, no ServiceUrlImage is set, the prompt, action, image
            // and JSON payload are carried, and a missing size becomes 1792x1024.
            var aiRequest = new AiImageVariationRequest
            {
                Base64Image = base64Image,
                Prompt = prompt,
                Action = action,
                CorrelationId = correlationId,
                Clientkey = options.ApiKey,
                ClientKeyImage = options.ApiKeyImage,
                ProviderName = providerName ?? options.ImageProviderName ?? options.ProviderName,
                ServiceUrl = options.ServiceUrl,
                Model = aiModel ?? options.ImageModel ?? "dall-e-3",
                VisionModel = aiVisionModel ?? options.AIVisionModel,
                ReferringUrl = referringUrl,
                IsAuto = isAuto,
                Sites = sites,
                Source = source,
                UserName = options.AccountName,
                PluginVersion = pluginVersion,
                UI = ui,
                JSON = json,
                Language = language,
                ImageSize = imageSize ?? "1792x1024",
                ImageStyle = imageStyle ?? options.ImageStyle,
                CustomJson = customJson ?? options.CustomJson
            };

            return aiRequest;
        }
    }
}

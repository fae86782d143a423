/*
 * Wraps the remote AI service's HTTP API for server-side callers. The constructor fixes one
 * HttpClient's base address from configuration, falling back to HelperService.DefaultApiUrl.
 * GetStatisticsAsync posts a statistics query and returns the raw body. SuggestAsync builds a
 * request from configuration and the current site, signs it with a bearer token from TokenService,
 * and deserializes the answer.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using Talrinix.Optimizely.AIAssistant.Models;
using EPiServer.Web;
using Microsoft.Extensions.Configuration;

namespace Talrinix.Optimizely.AIAssistant.Services;

/// <summary>
/// Talks to the remote AI service at the Talrinix:AIAssistant:ApiUrl setting for the server-side
/// jobs: usage statistics and SEO suggestions.
/// </summary>
public class AIAssistantService
{
    private readonly HttpClient client;
    private readonly IConfiguration configuration;
    private readonly TokenService tokenService;

    public AIAssistantService(IConfiguration configuration, TokenService tokenService)
    {
        this.configuration = configuration;
        this.tokenService = tokenService;
        var apiUrl = configuration["Talrinix:AIAssistant:ApiUrl"];
        // A missing or empty ApiUrl selects the default; a value that is not an absolute URI makes
        // the constructor throw UriFormatException.
        client = new HttpClient { BaseAddress = new Uri(string.IsNullOrEmpty(apiUrl) ? HelperService.DefaultApiUrl : apiUrl) };
    }

    public async Task<string> GetStatisticsAsync(string type, string startDate, string endDate)
    {
        // Each call gets a new correlation id; the dates are sent as the given strings, without
        // parsing.
        var body = JsonSerializer.Serialize(new { correlationId = Guid.NewGuid().ToString(), type, startDate, endDate });
        var response = await client.PostAsync("api/AiStats", new StringContent(body, Encoding.UTF8, "application/json"));
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>
    /// Sends one suggestion request, with the account settings that ApiController also sends, and
    /// returns the service's answer.
    /// </summary>
    public async Task<AiSuggestionResponse> SuggestAsync(string text, string prompt, string language, CancellationToken cancellationToken)
    {
        // A missing or empty AccountName is sent as demouser.
        var name = configuration["Talrinix:AIAssistant:AccountName"];
        var request = new AiSuggestionRequest
        {
            CorrelationId = Guid.NewGuid().ToString(),
            Language = language,
            Text = text,
            Prompt = prompt,
            Clientkey = configuration["Talrinix:AIAssistant:ApiKey"],
            Model = configuration["Talrinix:AIAssistant:AIModel"],
            ServiceUrl = configuration["Talrinix:AIAssistant:ServiceUrl"],
            ProviderName = configuration["Talrinix:AIAssistant:ProviderName"],
            ReferringUrl = SiteDefinition.Current.SiteUrl?.ToString(),
            UserName = string.IsNullOrEmpty(name) ? "demouser" : name,
            PluginVersion = typeof(AIAssistantService).Assembly.GetName().Version?.ToString(4),
            UI = "seo-manager"
        };
        using var message = new HttpRequestMessage(HttpMethod.Post, "api/AiSuggestion")
        {
            Content = new StringContent(JsonSerializer.Serialize(request), Encoding.UTF8, "application/json")
        };
        // The token is built from the same correlation id, referring URL and user name that the
        // body carries, so the request must be filled before this line.
        message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", tokenService.GenerateToken(request.CorrelationId, request.ReferringUrl, request.UserName, 3));
        // The cancellation token covers both sending the request and reading the response body.
        using var response = await client.SendAsync(message, cancellationToken);
        var json = await response.Content.ReadAsStringAsync(cancellationToken);
        // A failed status throws with the service's response body as the exception message.
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(json);
        }
        // Uses default serializer options.
        return JsonSerializer.Deserialize<AiSuggestionResponse>(json);
    }
}

using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Talrinix.Optimizely.AIAssistant.Tests;

/// <summary>
/// Starts the AI-service stand-in on a free 127.0.0.1 port and the example host in-process,
/// with the add-on's ApiUrl pointed at the stand-in.
/// </summary>
public sealed class HostFixture : IDisposable
{
    private readonly WebApplication aiService;
    public WebApplicationFactory<Program> Factory { get; }
    public string AiServiceUrl { get; }

    public HostFixture()
    {
        // Port 0 lets the operating system choose a free port, which is read back only after
        // StartAsync has bound it.
        aiService = Talrinix.AiServiceStandIn.AiServiceApp.Build(["--urls", "http://127.0.0.1:0"]);
        aiService.StartAsync().GetAwaiter().GetResult();
        AiServiceUrl = aiService.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First() + "/";
        // UseSetting overrides the host's configured ApiUrl, and the trailing "/" was added to the
        // address above.
        Factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("Talrinix:AIAssistant:ApiUrl", AiServiceUrl));
        // WebApplicationFactory starts the host on its first client, so this makes startup happen,
        // and fail, inside the fixture instead of inside the first test.
        Factory.CreateClient().Dispose();
    }

    /// <summary>A client signed in as the given user with the given roles.</summary>
    public HttpClient Client(string user = "alice", string roles = "WebEditors,SeoManagers")
    {
        var client = Factory.CreateClient();
        client.DefaultRequestHeaders.Add("X-Test-User", user);
        // Roles go as one comma-separated header value.
        client.DefaultRequestHeaders.Add("X-Test-Roles", roles);
        return client;
    }

    public static async Task<JsonElement> PostJson(HttpClient client, string url, object body)
    {
        var response = await client.PostAsJsonAsync(url, body);
        // The body is parsed whatever the status code, so error answers in JSON can be asserted; a
        // body that is not JSON makes Parse throw.
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    public void Dispose()
    {
        // The host is disposed before the AI service it calls.
        Factory.Dispose();
        aiService.StopAsync().GetAwaiter().GetResult();
    }
}

/// <summary>
/// Every class marked [Collection("host")] gets the same HostFixture instance.
/// </summary>
[CollectionDefinition("host")]
public class HostCollection : ICollectionFixture<HostFixture> { }

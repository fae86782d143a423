/*
 * Checks that a scanned tool keeps its parameters and scope, that its model requires only
 * contentid, and that invoking it matches an argument key written in different case.
 */
using Talrinix.Optimizely.AIAssistant.Services;

namespace Talrinix.Optimizely.AIAssistant.Tests;

[Collection("host")]
public class McpToolTests(HostFixture host)
{
    [Fact]
    public void Registered_tool_is_found_with_its_parameters_and_invoked_by_name()
    {
        Assert.NotNull(host.Factory.Services);
        var tool = McpToolScanner.ScanRegisteredTypes(false, null, ToolScope.Chat).Single(t => t.Name == "GetContentProperties");
        Assert.Equal(["contentid", "includeContent", "language"], tool.Parameters.Select(p => p.Name));
        // The scan asks for Chat, yet the tool reports All.
        Assert.Equal(ToolScope.All, tool.Scope);
        var model = McpToolScanner.ConvertToToolModels([tool]).Single();
        Assert.Equal(["contentid"], model.Required);

        var result = System.Text.Json.JsonSerializer.Serialize(McpToolInvoker.Invoke(tool, new Dictionary<string, object> { ["CONTENTID"] = EPiServer.Core.ContentReference.StartPage.ID.ToString() }));
        Assert.Contains("\"value\":null", result);
        // Without contentid, the one required argument, invocation throws.
        Assert.Throws<ArgumentException>(() => McpToolInvoker.Invoke(tool, new Dictionary<string, object>()));
    }
}

namespace Talrinix.Optimizely.AIAssistant.Hub;

/// <summary>
/// SignalR hub that carries the progress of long-running work, such as SEO scans, to the UI.
/// </summary>
public class ProgressHub : Microsoft.AspNetCore.SignalR.Hub
{
}

namespace Talrinix.AiServiceStandIn;

// Starts the AI-service stand-in on the address given by --urls (default http://127.0.0.1:5099).
public static class Program
{
    public static void Main(string[] args) => AiServiceApp.Build(args).Run();
}

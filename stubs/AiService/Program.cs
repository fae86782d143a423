// Starts the AI-service stand-in on the address given by --urls (default http://127.0.0.1:5099).
var app = Talrinix.AiServiceStandIn.AiServiceApp.Build(args);
app.Run();

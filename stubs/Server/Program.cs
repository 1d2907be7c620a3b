// Stand-in for the mod's own web server: serves the calls RpcManager makes, on loopback only.
// Options: --urls http://127.0.0.1:PORT  --Version TEXT (answer of manifest/ver)  --OrderNum N (order in session data).
// Clients reach it through the proxy setting (http_proxy=http://127.0.0.1:PORT), since the server name is fixed in code.
using System.Collections.Concurrent;
using System.Text.Json;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
var urls = app.Configuration["urls"] ?? throw new InvalidOperationException("Start it with --urls http://127.0.0.1:PORT.");
if (urls.Split(';').Any(u => !new Uri(u.Replace("*", "x").Replace("+", "x")).IsLoopback))
    throw new InvalidOperationException("The server stand-in listens on loopback only.");

var version = app.Configuration["Version"] ?? "0.0.0";
var orderNum = int.Parse(app.Configuration["OrderNum"] ?? "1");
var configs = new ConcurrentDictionary<(string, string), string>();
var sendAll = new ConcurrentDictionary<string, bool>();

app.MapGet("/{ver}/manifest/ver", (string ver) => version);

foreach (var kind in new[] { "own", "opp" })
{
    var route = kind == "own" ? "/{ver}/rpc/{session}/battlecfg" : "/{ver}/rpc/{session}/battlecfg/opp";
    app.MapPost(route, async (string session, HttpRequest request) =>
    {
        configs[(session, kind)] = await new StreamReader(request.Body).ReadToEndAsync();
        return Results.Ok();
    });
    app.MapGet(route, (string session) =>
        configs.TryGetValue((session, kind), out var body) ? Results.Text(body, "application/json") : Results.NotFound());
}

app.MapGet("/{ver}/rpc/{session}/session/sendall", (string session) =>
{
    sendAll[session] = true;
    return Results.Ok();
});

app.MapGet("/{ver}/rpc/{session}/session", (string session) =>
{
    if (!configs.TryGetValue((session, "own"), out var body)) return Results.NotFound();
    var lap = JsonDocument.Parse(body).RootElement.GetProperty("Lap").GetInt32();
    return Results.Json(new Dictionary<string, int> { ["Lap"] = lap, ["OrderNum"] = orderNum });
});

app.Run();

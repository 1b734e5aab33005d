// Stand-in for the game's web sites, served on 127.0.0.1 for JalbeLio's runs and tests:
// - the trade site: the live search WebSocket per league and query id (refused without the
//   POESESSID cookie) and the fetch call for the listings it announces. Listings are added at
//   run time: POST /stub/trade/{league}/{queryId} with the listing's JSON.
// Nothing is answered from a fixed list: every answer comes from what was given to it.
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;

var app = WebApplication.Create(args);
app.UseWebSockets();

var listings = new ConcurrentDictionary<string, JsonObject>();
var sockets = new ConcurrentDictionary<WebSocket, string>();
var sendGates = new ConcurrentDictionary<WebSocket, SemaphoreSlim>();
int nextListing = 0;

app.Map("/api/trade/live/{league}/{queryId}", async (HttpContext context, string league, string queryId) =>
{
    if (!context.WebSockets.IsWebSocketRequest)
        return Results.BadRequest();
    if (string.IsNullOrEmpty(context.Request.Cookies["POESESSID"]))
        return Results.Unauthorized();
    using var socket = await context.WebSockets.AcceptWebSocketAsync();
    sockets[socket] = league + "/" + queryId;
    await Send(socket, "{\"auth\":true}");
    var buffer = new byte[1024];
    try
    {
        while (socket.State == WebSocketState.Open)
        {
            var received = await socket.ReceiveAsync(buffer, context.RequestAborted);
            if (received.MessageType == WebSocketMessageType.Close)
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None);
        }
    }
    catch (Exception) { }
    sockets.TryRemove(socket, out _);
    sendGates.TryRemove(socket, out _);
    return Results.Empty;
});

app.MapGet("/api/trade/fetch/{ids}", (string ids, string query) =>
{
    var result = new JsonArray();
    foreach (var id in ids.Split(','))
        if (listings.TryGetValue(id, out var listing) && (string)listing["query"] == query)
            result.Add(listing["result"].DeepClone());
    return Results.Text(new JsonObject { ["result"] = result }.ToJsonString(), "application/json");
});

// Adds a listing to a search and announces its id to that search's open sockets. The body is
// the listing as the fetch call returns it; "id" is given when it has none.
app.MapPost("/stub/trade/{league}/{queryId}", async (HttpRequest request, string league, string queryId) =>
{
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()).AsObject();
    var id = (string)body["id"] ?? "listing" + Interlocked.Increment(ref nextListing);
    body["id"] = id;
    listings[id] = new JsonObject { ["query"] = queryId, ["result"] = body };
    foreach (var pair in sockets.Where(s => s.Value == league + "/" + queryId))
        await Send(pair.Key, new JsonObject { ["new"] = new JsonArray(id) }.ToJsonString());
    return Results.Text(id);
});

// Closes every open live socket of a search, as the site does when it drops a connection.
app.MapPost("/stub/trade/{league}/{queryId}/drop", async (string league, string queryId) =>
{
    foreach (var pair in sockets.Where(s => s.Value == league + "/" + queryId))
        await pair.Key.CloseOutputAsync(WebSocketCloseStatus.EndpointUnavailable, "dropped", CancellationToken.None);
    return Results.Ok();
});

app.Run();

// One send at a time per socket, as WebSocket requires.
async Task Send(WebSocket socket, string text)
{
    var gate = sendGates.GetOrAdd(socket, _ => new SemaphoreSlim(1, 1));
    await gate.WaitAsync();
    try { await socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None); }
    catch (WebSocketException) { }
    finally { gate.Release(); }
}

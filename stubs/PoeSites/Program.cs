// Stand-in for the game's web sites, served on 127.0.0.1 for JalbeLio's runs and tests:
// - the trade site: the live search WebSocket per league and query id (refused without the
//   POESESSID cookie) and the fetch call for the listings it announces. Listings are added at
//   run time: POST /stub/trade/{league}/{queryId} with the listing's JSON.
// - the web API, the trade data and the price site: seasons, leagues, rule sets, ladders,
//   public stash pages, trade leagues and stats and item prices, all read from data/webapi.json
//   and filtered the way each call asks;
// - the currency exchange data per realm, league and hour id, as given to it at run time:
//   POST /stub/exchange/{realm}/{league}/{hourId} with the hour's JSON (an hour not given is a
//   404); POST .../drop-once makes the next request of that hour fail at the transport level.
// Nothing is answered from a fixed list: every answer comes from what it holds or was given.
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

// The web API, trade data and price site, from the data file.
var web = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "webapi.json"))).AsObject();
JsonNode Find(string list, Func<JsonNode, bool> match) => web[list].AsArray().FirstOrDefault(match);
IResult Json(JsonNode node) => node == null ? Results.NotFound() : Results.Text(node.ToJsonString(), "application/json");
JsonObject Pick(JsonNode from, params string[] keys)
{
    var picked = new JsonObject();
    foreach (var key in keys)
        if (from[key] != null) picked[key] = from[key].DeepClone();
    return picked;
}

app.MapPost("/pvp/seasons", () => Json(new JsonObject { ["seasons"] = web["seasons"].DeepClone() }));
app.MapPost("/pvp/seasons/{id}", (string id) =>
{
    var season = Find("seasons", s => (string)s["id"] == id);
    return season == null ? Results.NotFound() : Json(new JsonObject { ["season"] = season.DeepClone(), ["stats"] = season["stats"]?.DeepClone() ?? new JsonArray() });
});
app.MapPost("/leagues", (string type, string season, string realm) =>
{
    var result = new JsonArray();
    foreach (var league in web["leagues"].AsArray())
        if ((realm == null || (string)league["realm"] == realm) && (string.IsNullOrEmpty(type) || (string)league["type"] == type) && (string.IsNullOrEmpty(season) || (string)league["season"] == season))
            result.Add(league.DeepClone());
    return Json(new JsonObject { ["result"] = result });
});
app.MapPost("/leagues/{id}", (string id, string realm) =>
{
    var league = Find("leagues", l => (string)l["id"] == id && (string)l["realm"] == (realm ?? "pc"));
    return league == null ? Results.NotFound() : Json(new JsonObject { ["league"] = Pick(league, "id", "description", "category", "delveEvent", "realtime", "event", "startAt", "endAt", "rules") });
});
app.MapPost("/leagues/{id}/league", (string id, string realm) =>
{
    var league = Find("leagues", l => (string)l["id"] == id && (string)l["realm"] == (realm ?? "pc"));
    return league == null ? Results.NotFound() : Json(new JsonObject { ["league"] = Pick(league, "id", "description"), ["ladder"] = new JsonObject { ["total"] = 0, ["entries"] = new JsonArray() } });
});
app.MapPost("/leagueRuleSets", () => Json(web["ruleSets"].DeepClone()));
app.MapPost("/leagueRuleSets/{id}", (string id) =>
{
    var ruleSet = Find("ruleSets", r => (string)r["id"] == id);
    return ruleSet == null ? Results.NotFound() : Json(new JsonObject { ["leagueRuleSet"] = Pick(ruleSet, "id", "realtime", "custom", "modifiable", "baseRuleSetId"), ["rules"] = ruleSet["rules"].DeepClone() });
});
app.MapPost("/public-stash-tabs", (string id) => Json(web["stashPages"][id ?? ""]?.DeepClone()));
app.MapGet("/api/trade/data/leagues", () => Json(new JsonObject { ["result"] = web["tradeLeagues"].DeepClone() }));
app.MapGet("/api/trade/data/stats", () => Json(new JsonObject { ["result"] = web["tradeStats"].DeepClone() }));
app.MapGet("/api", (string l) => Json(web["prices"][l ?? ""]?.DeepClone() ?? new JsonObject { ["error"] = 1, ["error_msg"] = "unknown item" }));

// The currency exchange data, per realm, league and hour id.
var exchange = new ConcurrentDictionary<string, string>();
var dropOnce = new ConcurrentDictionary<string, bool>();
var hits = new ConcurrentDictionary<string, int>();
app.MapGet("/currency-exchange/{realm}/{league}/{hourId}", (HttpContext context, string realm, string league, long hourId) =>
{
    var key = realm + "/" + league + "/" + hourId;
    hits.AddOrUpdate(key, 1, (_, count) => count + 1);
    if (dropOnce.TryRemove(key, out _))
    {
        context.Abort();
        return Results.Empty;
    }
    return exchange.TryGetValue(key, out var json) ? Results.Text(json, "application/json") : Results.NotFound();
});
app.MapPost("/stub/exchange/{realm}/{league}/{hourId}", async (HttpRequest request, string realm, string league, long hourId) =>
{
    exchange[realm + "/" + league + "/" + hourId] = await new StreamReader(request.Body).ReadToEndAsync();
    return Results.Ok();
});
app.MapPost("/stub/exchange/{realm}/{league}/{hourId}/drop-once", (string realm, string league, long hourId) =>
{
    dropOnce[realm + "/" + league + "/" + hourId] = true;
    return Results.Ok();
});
// How many times an hour was asked for.
app.MapGet("/stub/exchange/{realm}/{league}/{hourId}/hits", (string realm, string league, long hourId) =>
    Results.Text((hits.TryGetValue(realm + "/" + league + "/" + hourId, out var count) ? count : 0).ToString()));

// Replies of a given status, with the body given (or none), and a reply that comes late: for
// the client's handling of error replies and timeouts.
app.MapMethods("/stub/status/{code}", new[] { "GET", "POST" }, async (HttpContext context, int code, [Microsoft.AspNetCore.Mvc.FromQuery] string body) =>
{
    var bytes = Encoding.UTF8.GetBytes(body ?? "");
    context.Response.StatusCode = code;
    context.Response.ContentType = "application/json";
    context.Response.ContentLength = bytes.Length;
    await context.Response.Body.WriteAsync(bytes);
});
app.MapGet("/stub/slow/{ms}", async (int ms) => { await Task.Delay(ms); return Results.Text("{}", "application/json"); });
// The content type and headers a request came with: for the client's own and caller's headers.
app.MapMethods("/stub/echo", new[] { "GET", "POST" }, (HttpRequest request) => Results.Text(request.ContentType + "|" + request.Headers.Accept + "|" + request.Headers["X-Caller"], "application/json"));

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

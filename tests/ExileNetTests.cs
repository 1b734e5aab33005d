/*
 * Checks the ExileNET client in two ways. ExileAPI methods must turn replies into typed seasons,
 * stash pages, trade data, prices, leagues and ladders, and Request must report status codes,
 * bodies and headers for every kind of reply. Each test awaits its calls in order, so a later call
 * can use an earlier result, as the second stash page does with the first page's NextChangeId. The
 * last test builds the parsing types straight from JObject literals to pin down how they handle
 * missing keys and odd values.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ExileNET.API;
using ExileNET.API.Accounts;
using ExileNET.API.Items;
using ExileNET.API.PublicStashTabs;
using ExileNET.Networking;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalbeLio.Tests
{
    /// <summary>
    /// Facts in the same xUnit collection never run in parallel with each other, and the StubSites
    /// instance the constructor takes is shared across the whole collection.
    /// </summary>
    [Collection("stub sites")]
    public class ExileNetTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each fact, so every test gets its own ExileAPI.
        /// </summary>
        private readonly ExileAPI api = new ExileAPI("token-1", "JalbeLio-tests");

        public ExileNetTests(StubSites stub)
        {
        }

        [Fact]
        public async Task Seasons_AllAndOneWithItsStats()
        {
            // Null asks for every season, while the id in the second call narrows the result to a
            // one-element list.
            var all = await api.GetSeasonsAsync(null);
            Assert.Equal(new[] { "EUPvPSeason1", "Arena" }, all.Select(s => s.Id));
            Assert.False(all[1].Pve);
            // A season with no end leaves End null.
            Assert.Null(all[1].End);

            var one = Assert.Single(await api.GetSeasonsAsync("EUPvPSeason1"));
            Assert.Equal("EU PvP Season 1", one.Title);
            Assert.Equal(new[] { "pc" }, one.Platforms);
            Assert.Equal(new[] { "wins", "losses" }, one.Stats);
        }

        [Fact]
        public async Task PublicStashTabs_PageWithTabsItemsAndNextId()
        {
            var page = await api.GetPublicStashTabAsync();
            Assert.Equal("100-200", page.NextChangeId);
            // Entries and Stashes are the same list object, so code may use either name.
            Assert.Same(page.Entries, page.Stashes);
            var tab = page.Stashes[0];
            // The tuple compare checks seven fields in one assert and reports the whole tuple when
            // any of them differs.
            Assert.Equal(("tab1", true, "Seller", "SellerChar", "~price 1 chaos", StashType.PremiumStash, "Standard"), (tab.Id, tab.Public, tab.AccountName, tab.LastCharacterName, tab.StashName, tab.StashType, tab.League));
            var item = Assert.Single(tab.Items);
            Assert.Equal(("Tabula Rasa", "Simple Robe", 68), (item.Name, item.TypeLine, item.ItemLevel));
            Assert.Equal(3, item.Sockets.Count);
            // Requirement values stay strings, so level 68 reads back as "68".
            Assert.Equal("68", item.Requirements[0].Values[0].Value);
            // A stash type that maps to no member becomes StashType.Unknown, and a tab without
            // items gives an empty list rather than null.
            Assert.Equal(StashType.Unknown, page.Stashes[1].StashType);
            Assert.Empty(page.Stashes[1].Items);

            // Passing the previous NextChangeId fetches the following page, which is empty here
            // but still carries a new id.
            var next = await api.GetPublicStashTabAsync(page.NextChangeId);
            Assert.Equal("100-300", next.NextChangeId);
            Assert.Empty(next.Stashes);
            // Stash also parses straight from a JObject and reads next_change_id from it.
            Assert.Equal("100-200", new Stash(JObject.Parse("{\"next_change_id\":\"100-200\",\"stashes\":[]}")).NextChangeId);
        }

        [Fact]
        public async Task TradeData_LeaguesAndFlattenedStats()
        {
            var leagues = await api.GetTradeLeaguesAsync();
            // Joining Id, Realm and Text lets one sequence compare check all three fields for
            // every league, in order.
            Assert.Equal(new[] { "Standard|pc|Standard", "Hardcore|pc|Hardcore" }, leagues.Select(l => l.Id + "|" + l.Realm + "|" + l.Text));
            var stats = await api.GetTradeStatsAsync();
            // The stat groups come back as one flat list that keeps their order, and each entry's
            // type names the group it came from.
            Assert.Equal(new[] { "explicit.stat_1", "explicit.stat_2", "implicit.stat_3" }, stats.Select(s => s.id));
            Assert.Equal("+# to Strength", stats[2].text);
            Assert.Equal("implicit", stats[2].type);
        }

        [Fact]
        public async Task PriceSite_PriceOfALabel_AndGetTextGivesEmptyOnFailure()
        {
            // The label is passed already URL-encoded, with the space written as %20.
            var price = Assert.Single(await api.GetPricesAsync("Tabula%20Rasa"));
            Assert.Equal(("chaos", 10.5, 14.0), (price.currency, price.min, price.max));
            var onlyMin = Assert.Single(await api.GetPricesAsync("Headhunter"));
            // The Headhunter reply gives a max of 0.
            Assert.Equal(0, onlyMin.max);

            Assert.Contains("\"min\":10.5", await api.GetTextAsync("https://www.poeprices.info/api?l=Tabula%20Rasa"));
            // GetTextAsync returns an empty string instead of throwing, both on an HTTP 500 and on
            // a string that is not a URL.
            Assert.Equal("", await api.GetTextAsync("https://www.poeprices.info/stub/status/500?body=oops"));
            Assert.Equal("", await api.GetTextAsync("not a url"));
        }

        [Fact]
        public async Task Leagues_MainSeasonAllOneRuleSetsAndLadder()
        {
            // Without an argument only the main leagues come back, and with a season name that
            // season's leagues come back in the order asserted.
            Assert.Equal(new[] { "Standard", "Hardcore", "Keepers" }, (await api.GetLeaguesAsync()).Select(l => l.Id));
            var season = await api.GetLeaguesAsync("Keepers");
            Assert.Equal(new[] { "Keepers", "Race Event", "HCSSF Keepers", "SSF Keepers" }, season.Select(l => l.Id));
            // StartAt stays the raw ISO 8601 string and is not turned into a DateTime.
            Assert.Equal("2026-10-31T20:00:00Z", season[0].StartAt);
            Assert.True(season[1].Event);
            Assert.Equal(new[] { "NoParties" }, season[1].RuleSetIds);
            // With no platform GetAllLeaguesAsync gives all six leagues, and with Platform.Xbox it
            // gives one.
            Assert.Equal(6, (await api.GetAllLeaguesAsync()).Count);
            Assert.Single(await api.GetAllLeaguesAsync(ExileNET.Enums.Platform.Xbox));

            var hardcore = await api.GetLeagueAsync("Hardcore");
            Assert.Equal(("Hardcore", true, "Standard"), (hardcore.Id, hardcore.RealTime, hardcore.Category));
            Assert.Equal(new[] { "Hardcore" }, hardcore.RuleSetIds);

            var ruleSets = await api.GetLeagueRuleSetsAsync();
            Assert.Equal(new[] { "Hardcore", "SSF" }, ruleSets.Select(r => r.Id));
            var ssf = await api.GetLeagueRuleSetAsync("SSF");
            Assert.Equal((true, true, "Standard"), (ssf.Custom, ssf.Modifiable, ssf.BaseRuleSetId));
            Assert.Equal(new[] { "NoParties", "HardMode" }, ssf.RuleIds);

            Assert.NotNull(await api.GetLadderAsync("Standard"));
            // An unknown league id surfaces as a WebException, not as a null result.
            await Assert.ThrowsAsync<System.Net.WebException>(() => api.GetLeagueAsync("Nowhere"));
        }

        [Fact]
        public async Task Request_Query_StatusResponseAndHeaders_ForEachKindOfReply()
        {
            // One Request serves every query below, and each Query overwrites Status, Response and
            // HeaderCollection.
            var request = new Request(StubSites.Address);
            await request.Query(StubSites.Address + "/api/trade/data/leagues");
            Assert.Equal(200, request.Status);
            Assert.Contains("Hardcore", request.Response);
            Assert.Equal("application/json", request.HeaderCollection["Content-Type"]);

            // With a field dictionary the values go out as form fields, and a value holding a
            // space still gets through.
            await request.Query(StubSites.Address + "/pvp/seasons", new Dictionary<string, string> { ["a"] = "b c" });
            Assert.Equal(200, request.Status);
            Assert.Contains("EUPvPSeason1", request.Response);

            // A 404 reports its status but leaves Response empty, even though the reply has a
            // body.
            await request.Query(StubSites.Address + "/stub/status/404?body=missing");
            Assert.Equal(404, request.Status);
            Assert.Equal("", request.Response);
            await request.Query(StubSites.Address + "/stub/status/500", new Dictionary<string, string>());
            // Sent with a field dictionary, even an empty one, a 500 is reported as -3 instead of
            // its HTTP code.
            Assert.Equal(-3, request.Status);
            await request.Query("http://127.0.0.1:1/nothing");
            // A closed port gives -1 and sets HeaderCollection to null.
            Assert.Equal(-1, request.Status);
            Assert.Null(request.HeaderCollection);
            // A reply slower than the request's timeout gives RequestStatusCode.ResourceTimedOut,
            // as an int.
            Assert.Equal((int)RequestStatusCode.ResourceTimedOut, await request.GetAsync(StubSites.Address + "/stub/slow/20000"));

            // The caller's headers go with the form's own content type and Accept.
            await request.Query(StubSites.Address + "/stub/echo", new Dictionary<string, string> { ["a"] = "b" }, new System.Net.WebHeaderCollection { ["X-Caller"] = "c" });
            Assert.Equal("application/x-www-form-urlencoded|application/json|c", request.Response);
            // GetAsync gives the reply's status and lets go of each reply, past the connection limit.
            Assert.Equal(404, await request.GetAsync(StubSites.Address + "/stub/status/404"));
            Assert.Equal(-1, await request.GetAsync("http://127.0.0.1:1/nothing"));
            for (int i = 0; i < 25; i++)
                Assert.Equal(200, await request.GetAsync(StubSites.Address + "/api/trade/data/leagues"));
        }

        [Fact]
        public void Parsing_MissingKeys_SocketLetters_RequirementValues_ChallengeTotal()
        {
            // Five sockets cover each attribute letter and colour, plus a lowercase "s" and a
            // colour "A" that match no member, so both of those read as enum 0.
            var item = new Item(JObject.Parse("{\"sockets\":[{\"attr\":\"S\",\"sColour\":\"R\"},{\"group\":1,\"attr\":\"G\",\"sColour\":\"G\"},{\"attr\":\"D\",\"sColour\":\"B\"},{\"attr\":\"I\",\"sColour\":\"W\"},{\"attr\":\"s\",\"sColour\":\"A\"}]}"));
            Assert.Equal(new[] { Attribute.Str, Attribute.Gen, Attribute.Dex, Attribute.Int, (Attribute)0 }, item.Sockets.Select(s => s.Attribute).ToArray());
            Assert.Equal(new[] { SocketColour.Red, SocketColour.Green, SocketColour.Blue, SocketColour.White, (SocketColour)0 }, item.Sockets.Select(s => s.Colour).ToArray());
            // Only the second socket carries a group key.
            Assert.Equal(1, item.Sockets[1].Group);
            // Keys missing from the JSON give null or an empty list rather than an exception.
            Assert.Null(item.Name);
            Assert.Empty(item.Requirements);

            var requirement = new ItemRequirement(JObject.Parse("{\"values\":[{\"0\":\"12\"},{\"1\":0}]}"));
            Assert.Null(requirement.Name);
            // Each value is an object keyed by its index, and a value that is not a string reads
            // as null; a missing displayMode reads as 0.
            Assert.Equal(new[] { "12", null }, requirement.Values.Select(v => v.Value));
            Assert.Equal(0, requirement.DisplayMode);

            var account = new Account(JObject.Parse("{\"name\":\"a\",\"challenges\":{\"total\":7}}"));
            Assert.Equal(7, account.Challenges.Total);
            Assert.Null(account.Twitch);
            // Challenge needs its total key, so an empty object throws, unlike the parsers above.
            Assert.ThrowsAny<System.Exception>(() => new Challenge(new JObject()));
        }
    }
}

/*
 * Drives the trade monitor end to end against the shared stub sites and also tests its two
 * building blocks on their own. StartMain saves searches and credentials, then builds a fresh Main
 * that loads them. StartMonitoring applies the credentials and starts the monitor on a worker
 * task. The UI-driven tests then watch the log box and the search list while the stub pushes
 * listings or drops connections. The processor test checks de-duplication, ignored listings and
 * recovery from handler errors. The manager test checks that invalid configs are skipped and that
 * stopping reports each search once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace JalbeLio.Tests
{
    /// <summary>
    /// Every test class in this collection shares one StubSites instance, which xUnit passes to the
    /// constructor.
    /// </summary>
    [Collection("stub sites")]
    public class TradeMonitorTests : FormTest
    {
        private readonly StubSites stub;

        public TradeMonitorTests(StubSites stub)
        {
            this.stub = stub;
        }

        private static TradeSearchConfig Search(string name, string league, string queryId)
        {
            // The local URL has the form .../trade/search/{league}/{queryId}; the tests break that
            // pattern on purpose to build invalid searches.
            return new TradeSearchConfig { Name = name, LocalUrl = "https://www.pathofexile.com/trade/search/" + league + "/" + queryId, PublicUrl = "https://p/" + queryId };
        }

        private static string Listing(string id, decimal? price, string whisper)
        {
            // A null price leaves out the whole price object, so the listing has no price at all;
            // for example, 3 gives "amount":3 in chaos.
            var priceJson = price == null ? "" : ",\"price\":{\"amount\":" + price + ",\"currency\":\"chaos\"}";
            return "{\"id\":\"" + id + "\",\"listing\":{\"account\":{\"name\":\"acc\",\"lastCharacterName\":\"Seller\"},\"whisper\":\"" + whisper + "\"" + priceJson + "},\"item\":{\"typeLine\":\"Exalted Orb\"}}";
        }

        private Main StartMain(string sessionId, params TradeSearchConfig[] searches)
        {
            var main = new Main();
            main.Settings.SetTradeSearches(searches.ToList());
            main.Settings.SetTradeCredentials(new PoeTradeCredentials { PoeSessionId = sessionId, CfClearance = "cf" });
            // The search list and credentials are loaded when Main is constructed, so a second
            // instance is needed for the saved values to take effect.
            main = new Main();
            main.Show();
            return main;
        }

        private static void StartMonitoring(Main main)
        {
            main.ApplyTradeCredentials();
            // Monitoring runs off the UI thread so that Pump can keep the form's message loop
            // running while the monitor logs and updates the list.
            Task.Run(() => main.TradeMonitor.startMonitoring(main.Settings.GetTradeSearches()));
        }

        private static string LogText(Main main) => Get<TextBox>(main, "logBox").Text;

        private static string[] Bullets(Main main)
        {
            var list = Get<ListBox>(main, "searchList");
            // GetItemText gives the text as shown, which is what carries the filled or hollow
            // bullet prefix.
            return list.Items.Cast<object>().Select(list.GetItemText).ToArray();
        }

        [Fact]
        public void Monitor_ListensToEachValidSearch_HandlesNewListings_AndStops()
        {
            // Only A and B are valid: "x!" is not an acceptable query id, and "no league" lacks
            // the search/league segment, so neither may ever appear in the log.
            var main = StartMain("session-1", Search("A", "Standard", "QueryAaa1"), Search("B", "Hardcore", "QueryBbb2"), Search("bad", "Standard", "x!"), new TradeSearchConfig { Name = "no league", LocalUrl = "https://www.pathofexile.com/trade/QueryCcc3" });

            StartMonitoring(main);
            // The log reports the stub's address instead of the configured host for each search.
            Assert.True(Pump(() => LogText(main).Contains("Connected to " + StubSites.Address + "/trade/search/Hardcore/QueryBbb2") && LogText(main).Contains("/trade/search/Standard/QueryAaa1"), 10000), LogText(main));
            Assert.Contains("Querying API for trade ID: QueryAaa1", LogText(main));
            Assert.Contains("Listening to trade ID: QueryBbb2", LogText(main));
            Assert.DoesNotContain("x!", LogText(main));
            Assert.DoesNotContain("QueryCcc3", LogText(main));
            // A filled circle marks a connected search; exactly the two valid searches must show
            // it.
            Assert.True(Pump(() => Bullets(main).Count(b => b.StartsWith("\u25CF")) == 2, 2000), string.Join("|", Bullets(main)));

            stub.Post("/stub/trade/Standard/QueryAaa1", Listing("L-a1", 3, "@Seller buy A"));
            stub.Post("/stub/trade/Standard/QueryAaa1", Listing("L-a1", 3, "@Seller buy A"));
            stub.Post("/stub/trade/Hardcore/QueryBbb2", Listing("L-b1", null, "@Seller buy B"));
            stub.Post("/stub/trade/Hardcore/QueryBbb2", Listing("L-b2", 7, "@Seller buy B2"));
            Assert.True(Pump(() => LogText(main).Contains("[CHAT] @Seller buy B2"), 10000), LogText(main));
            var log = LogText(main);
            Assert.Single(log.Split('\n').Where(l => l.Contains("[PRICE] L-a1 Exalted Orb: 3 chaos")));
            Assert.Contains("[PRICE] L-b1 Exalted Orb: no price, ignored", log);
            Assert.Contains("[CHAT] @Seller buy A", log);
            Assert.DoesNotContain("[CHAT] @Seller buy B\r", log);
            // The last whisper sent to chat also ends up on the clipboard.
            Assert.Equal("@Seller buy B2", ClipboardAPI.GetText(ClipboardAPI.CF_UNICODETEXT));

            // The stub closes B's connection; only B's bullet should fall back to hollow.
            stub.Post("/stub/trade/Hardcore/QueryBbb2/drop", "");
            Assert.True(Pump(() => Bullets(main).Count(b => b.StartsWith("\u25CF")) == 1, 5000), "a dropped connection turns its bullet off");

            // Stopping also runs on a worker task so Pump can see the log lines and bullets change
            // while it happens.
            Task.Run(() => main.TradeMonitor.stopMonitoring());
            Assert.True(Pump(() => LogText(main).Contains("Stopped listening to trade ID: QueryAaa1") && LogText(main).Contains("Stopped listening to trade ID: QueryBbb2"), 10000), LogText(main));
            Assert.All(Bullets(main), b => Assert.StartsWith("\u25CB", b));
        }

        [Fact]
        public void Monitor_WithoutSessionCookie_IsRefused_AndTheBulletStaysOff()
        {
            // With no session id the connection is refused: an error line appears, no "Listening"
            // line, and the bullet stays hollow.
            var main = StartMain(null, Search("A", "Standard", "QueryDdd4"));
            StartMonitoring(main);
            Assert.True(Pump(() => LogText(main).Contains("[ERR] Trade ID QueryDdd4"), 10000), LogText(main));
            Assert.DoesNotContain("Listening to trade ID", LogText(main));
            Assert.StartsWith("\u25CB", Bullets(main)[0]);
        }

        [Fact]
        public async Task Processor_DropsRepeats_HonoursIgnored_AndGoesOnAfterAnError()
        {
            var processor = new TradeListingProcessor();
            var sent = new List<string>();
            var errors = new List<string>();
            processor.OnPriceQueryRequired += listing =>
            {
                // Both a plain exception and a TaskCanceledException must go to OnProcessingError,
                // and later listings must still be processed.
                if (listing.Id == "boom") throw new InvalidOperationException("price failed");
                if (listing.Id == "timeout") throw new TaskCanceledException("price timed out");
                // Setting Ignored inside the price handler is what stops "skip" from being sent to
                // chat.
                listing.Ignored = listing.Id == "skip";
                return Task.CompletedTask;
            };
            processor.OnSendToChat += listing => { lock (sent) sent.Add(listing.Id); };
            processor.OnProcessingError += (listing, ex) => { lock (errors) errors.Add(listing.Id + ":" + ex.Message); };

            // A listing enqueued before Start is refused, and it does not count as seen later.
            Assert.False(processor.EnqueueListing(new PoeTradeListing { Id = "early" }));
            processor.Start();
            Assert.True(processor.EnqueueListing(new PoeTradeListing { Id = "one" }));
            // A repeated id is refused while the first is still remembered.
            Assert.False(processor.EnqueueListing(new PoeTradeListing { Id = "one" }));
            processor.EnqueueListing(new PoeTradeListing { Id = "boom" });
            processor.EnqueueListing(new PoeTradeListing { Id = "timeout" });
            processor.EnqueueListing(new PoeTradeListing { Id = "skip" });
            processor.EnqueueListing(new PoeTradeListing { Id = "two" });

            Assert.True(ProgramRun.WaitFor(() => { lock (sent) return sent.Contains("two"); }, 5000));
            // A cleared queue ends the loop; started again, it handles new listings.
            processor.ClearQueue();
            processor.Start();
            // "one" is accepted again, so after ClearQueue and a new Start the earlier "one" no
            // longer counts as a repeat.
            Assert.True(processor.EnqueueListing(new PoeTradeListing { Id = "one" }));
            Assert.True(ProgramRun.WaitFor(() => { lock (sent) return sent.Count == 3; }, 5000));
            await processor.StopAsync();
            // Final order: "one" and "two" from the first run, "one" from the second; "boom",
            // "timeout" and "skip" were never sent.
            Assert.Equal(new[] { "one", "two", "one" }, sent);
            Assert.Equal(new[] { "boom:price failed", "timeout:price timed out" }, errors);
        }

        [Fact]
        public async Task Manager_SkipsInvalidConfigs_AndStopReportsEachSearch()
        {
            var manager = new PoeTradeMonitorManager(null);
            // A session cookie for the stub address lets the valid searches pass the session
            // check.
            manager.cookieContainer.Add(new Uri(StubSites.Address), new System.Net.Cookie("POESESSID", "s"));
            var lines = new List<string>();
            manager.OnLogLine += (tag, text) => { lock (lines) lines.Add(text); };

            // Six entries: a null, a bad query id, a URL with no league, and three valid searches,
            // so only three "Listening" lines may appear.
            await manager.startMonitoring(new[] { null, Search("bad", "Standard", "no"), new TradeSearchConfig { LocalUrl = "https://x/trade/QueryEee5" }, Search("ok", "Standard", "QueryFff6"), Search("ok2", "Standard", "QueryGgg7"), Search("ok3", "Standard", "QueryHhh8") });
            Assert.Equal(3, lines.Count(l => l.StartsWith("Listening to")));

            await manager.stopMonitoring();
            Assert.Contains("Stopped listening to trade ID: QueryFff6", lines);
            Assert.Contains("Stopped listening to trade ID: QueryGgg7", lines);
            // A second stop with nothing running must add no further "Stopped" lines; the count
            // stays at three.
            await manager.stopMonitoring();
            Assert.Equal(3, lines.Count(l => l.StartsWith("Stopped")));
        }
    }
}

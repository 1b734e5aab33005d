/*
 * Tests PoeEconomyClient and CurrencyHistoryForm against a shared stub exchange that serves
 * hand-built hourly JSON snapshots at /stub/exchange/pc/{league}/{hour}. Each test first posts
 * hours for its own league through Feed or Hour, then drives the client or form and checks the
 * hours it fetched, cached and priced. The stub also counts requests per hour, which lets the
 * fetch test count retries. Tests that share a league name, such as Standard, post over each
 * other's hours with the same data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using PoeEconomy;
using Xunit;

namespace JalbeLio.Tests
{
    /// <summary>
    /// The collection fixture hands every test the same StubSites instance, so tests in this
    /// collection do not run in parallel against it.
    /// </summary>
    [Collection("stub sites")]
    public class EconomyTests : FormTest
    {
        /// <summary>
        /// The shared stub, used to post hours and read hit counters.
        /// </summary>
        private readonly StubSites stub;

        /// <summary>The newest hour the exchange has finished: a day behind the current hour.</summary>
        private static readonly long Latest = (long)Math.Floor((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalHours) - 24;

        /// <summary>
        /// xUnit injects the fixture from the "stub sites" collection.
        /// </summary>
        public EconomyTests(StubSites stub)
        {
            this.stub = stub;
        }

        /// <summary>
        /// Builds one hour with a divine/chaos market and a mirror/divine market; for divine=190
        /// and volume 100, chaos volume is 19000, and the low and high ratios are 188 and 192; the
        /// mirror trades at 500 divine in every hour.
        /// </summary>
        private static string Hour(long hourId, string league, int divine, long divineVolume = 100)
        {
            return "{\"id\":\"h" + hourId + "\",\"items\":[" +
                "{\"league\":\"" + league + "\",\"market_id\":\"divine|chaos\",\"primary_id\":\"divine\",\"secondary_id\":\"chaos\"," +
                "\"volume_traded\":{\"divine\":" + divineVolume + ",\"chaos\":" + divineVolume * divine + "}," +
                "\"lowest_ratio\":{\"divine\":1,\"chaos\":" + (divine - 2) + "},\"highest_ratio\":{\"divine\":1,\"chaos\":" + (divine + 2) + "}}," +
                "{\"league\":\"" + league + "\",\"market_id\":\"divine|mirror\",\"primary_id\":\"mirror\",\"secondary_id\":\"divine\"," +
                "\"volume_traded\":{\"mirror\":2,\"divine\":1000},\"lowest_ratio\":{\"mirror\":1,\"divine\":500},\"highest_ratio\":{\"mirror\":1,\"divine\":500}}" +
                "],\"items_rel\":[]}";
        }

        /// <summary>
        /// Posts every hour from first to last inclusive, with a divine price starting at 150 and
        /// rising by one per hour, so Latest-40..Latest ends at 190.
        /// </summary>
        private void Feed(string league, long first, long last)
        {
            for (long hour = first; hour <= last; hour++)
                stub.Post("/stub/exchange/pc/" + league + "/" + hour, Hour(hour, league, 150 + (int)(hour - first)));
        }

        /// <summary>
        /// Hour ids count whole hours since this instant, so Epoch.AddHours(id) turns an id back
        /// into a time.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The first update fetches only hour Latest-26; the second fetches the remaining 26 up to
        /// Latest, leaving 27 cached and a full 24-hour window.
        /// </summary>
        [Fact]
        public async Task RollingWindow_BootstrapsThenFills_KeepsTheStateFile_AndPricesTheNewestHour()
        {
            Feed("Standard", Latest - 40, Latest);
            // Same constructor arguments as the reload below, so the reloaded client reads the
            // state file this one writes.
            var client = new PoeEconomyClient(24, false, "Standard", 30);

            var first = await client.UpdateRollingWindowAsync();
            Assert.Equal(1, first.DownloadedHours);
            Assert.Equal(Epoch.AddHours(Latest - 26), client.GetSnapshotsForQueryWindow().Single().Time);

            var second = await client.UpdateRollingWindowAsync();
            Assert.Equal(26, second.DownloadedHours);
            Assert.Equal(27, second.CachedHours);
            Assert.True(second.IsFull24Hours);
            Assert.Equal(24, client.EffectiveQueryWindowHours);
            // The window spans Latest-23 through the last second of hour Latest, shown in local
            // time.
            Assert.Equal(Epoch.AddHours(Latest - 23).ToLocalTime(), client.QueryWindowStartTime);
            Assert.Equal(Epoch.AddHours(Latest + 1).AddSeconds(-1).ToLocalTime(), client.QueryWindowEndTime);

            var history = client.GetHistory("divine");
            Assert.Equal(24, history.Count);
            // The newest hour is Feed's 41st, priced 150+40.
            Assert.Equal(150 + 40, history.Last().Value);
            Assert.True(history.All(h => h.HasPrice && h.Route == "divine->chaos" && h.DirectRate > 0));

            var prices = client.GetCurrentMarketPrices(new Dictionary<string, string> { ["div"] = "divine" });
            // Divine volume 1100 is 100 from divine/chaos plus 1000 from the mirror market; the
            // mirror is worth 500 divine × 190 = 95000 chaos.
            Assert.Equal(190m, prices["divine"].ChaosValue);
            Assert.Equal(1100, prices["divine"].Volume);
            Assert.Equal(95000m, prices["mirror"].ChaosValue);
            Assert.Equal(1m, prices["chaos"].ChaosValue);

            Assert.True(File.Exists(client.StateFilePath));
            var reloaded = new PoeEconomyClient(24, false, "Standard", 30);
            Assert.True(reloaded.IsInitialized);
            Assert.Equal(client.GetHistory("divine").Select(h => h.Value), reloaded.GetHistory("divine").Select(h => h.Value));
            // Everything is already cached from the state file, so nothing is downloaded.
            Assert.Equal(0, (await reloaded.UpdateRollingWindowAsync()).DownloadedHours);
            // State is kept per league, so Hardcore finds no file to load.
            Assert.False(new PoeEconomyClient(24, false, "Hardcore", 30).IsInitialized);
        }

        /// <summary>
        /// With the last argument at 24, the cache keeps only the newest 24 hours,
        /// Latest-23..Latest, out of the 61 fed.
        /// </summary>
        [Fact]
        public async Task Cache_IsTrimmedToMaxCacheHours_AndBackfillFetchesNewHours()
        {
            Feed("Trim", Latest - 60, Latest);
            var client = new PoeEconomyClient(0, false, "Trim", 24);
            await client.UpdateRollingWindowAsync(40);
            var filled = await client.UpdateRollingWindowAsync(40);
            Assert.Equal(24, filled.CachedHours);
            Assert.Equal(Latest - 23, (long)(client.GetSnapshotsForQueryWindow().First().Time - Epoch).TotalHours);
            Assert.Equal(24, client.EffectiveQueryWindowHours);

            // Every hour up to Latest is cached, so a forced refresh finds nothing new.
            Assert.Equal(0, client.ForceHourlyRefresh().DownloadedHours);
            var cleanup = new PoeEconomyClient(0, true, "Trim", 48);
            // Only 24 hours are cached, so the effective window stays at 24 even though this
            // client passes 48.
            Assert.Equal(24, cleanup.EffectiveQueryWindowHours);
        }

        /// <summary>
        /// A 404 is fetched exactly once, while a dropped connection costs one extra request that
        /// succeeds.
        /// </summary>
        [Fact]
        public async Task Fetch_404IsNotRetried_ATransportErrorIsRetriedOnce()
        {
            var missing = new PoeEconomyClient(24, false, "Missing", 30);
            var error = await Assert.ThrowsAnyAsync<Exception>(() => missing.UpdateRollingWindowAsync());
            Assert.Contains("404", error.Message);
            // The stub's /hits counter for the hour reads "1", so no retry followed the 404.
            Assert.Equal("1", await stub.Http.GetStringAsync("/stub/exchange/pc/Missing/" + (Latest - 26) + "/hits"));

            Feed("Flaky", Latest - 26, Latest - 26);
            // The stub drops the next request for this hour once and serves it normally after
            // that.
            stub.Post("/stub/exchange/pc/Flaky/" + (Latest - 26) + "/drop-once", "");
            var flaky = new PoeEconomyClient(24, false, "Flaky", 30);
            Assert.Equal(1, (await flaky.UpdateRollingWindowAsync()).DownloadedHours);
            Assert.Equal("2", await stub.Http.GetStringAsync("/stub/exchange/pc/Flaky/" + (Latest - 26) + "/hits"));
        }

        /// <summary>
        /// ValueChaos rounds to six places (1.2345678 becomes 1.234568) and is null for a negative
        /// value.
        /// </summary>
        [Fact]
        public void FixedValues_ComputeWhatTheirNamesSay()
        {
            Assert.False(new HourlyMarketPrice { Value = 0 }.HasPrice);
            Assert.True(new HourlyMarketPrice { Value = 0.5m }.HasPrice);
            Assert.False(new MarketPrice { AggregatedHours = 23 }.IsFull24Hours);
            Assert.True(new MarketPrice { AggregatedHours = 24 }.IsFull24Hours);
            Assert.Null(new HourlyMarketPrice { Value = -1 }.ValueChaos);
            Assert.Equal(1.234568m, new HourlyMarketPrice { Value = 1.2345678m }.ValueChaos);
        }

        /// <summary>
        /// Worked numbers: the divine price is 100 in every hour but Latest, where it is 200, so
        /// the mirror is 50000 chaos for 23 hours and 100000 for one; the volumes are all equal, so
        /// the average comes to 1250000 / 24 ≈ 52083.33.
        /// </summary>
        [Fact]
        public async Task FallbackAverage_VolumeWeightedWhenNoHourIsDirectlyPriced()
        {
            // Only a route through divine prices the mirror; its hours have volume, so the rows
            // are kept and an averaged row is added.
            for (long hour = Latest - 26; hour <= Latest; hour++)
                stub.Post("/stub/exchange/pc/Route/" + hour, Hour(hour, "Route", hour == Latest ? 200 : 100, 10));
            var client = new PoeEconomyClient(24, false, "Route", 30);
            await client.UpdateRollingWindowAsync();
            await client.UpdateRollingWindowAsync();
            var history = client.GetHistory("mirror");
            var average = history.Last();
            Assert.Equal("average-price", average.Route);
            // 24 hourly rows plus the appended average row.
            Assert.Equal(25, history.Count);
            Assert.Equal((23 * 50000m + 100000m) / 24m, average.Value);
        }

        /// <summary>
        /// Opens the history form through Main and checks its league list, grid rows, layout,
        /// sparkline drawing, closing, and the first-start league choice.
        /// </summary>
        [Fact]
        public void CurrencyHistoryForm_LeaguesSorted_RowsPerHour_RefreshAndLeagueChange()
        {
            Feed("Standard", Latest - 40, Latest);
            Feed("Hardcore", Latest - 40, Latest);
            var main = new Main();
            main.Show();
            var form = main.OpenCurrencyHistory("divine");
            var grid = Get<DataGridView>(form, "dgvHistory");
            var leagues = Get<ComboBox>(form, "cmbLeague");

            // Loading is asynchronous, so Pump runs the message loop until all 24 rows appear or
            // 20 seconds pass.
            Assert.True(Pump(() => grid.Rows.Count == 24, 20000), "rows: " + grid.Rows.Count);
            Assert.Equal(new[] { "Hardcore", "Keepers", "Race Event", "Standard", "SSF Keepers", "HCSSF Keepers" }, leagues.Items.Cast<string>());
            Assert.Equal("Hardcore", leagues.SelectedItem);
            // For Hardcore's last hour (divine 190), the cells hold 2, the low and high ratios 188
            // and 192, and 100 twice.
            Assert.Equal(new[] { "2", "188", "192", "100", "100" }, Enumerable.Range(1, 5).Select(i => grid.Rows[23].Cells[i].Value?.ToString()));
            Assert.Equal(Epoch.AddHours(Latest).ToLocalTime().ToString("MM/dd/yyyy HH:mm"), grid.Rows[23].Cells[0].Value);
            foreach (var name in new[] { "panel12", "panel13", "btnRefreshData", "btnClose" })
            {
                var control = Get<Control>(form, name);
                // Each named control's screen rectangle, mapped back into the form, must fit
                // within the client area.
                Assert.True(form.ClientRectangle.Contains(form.RectangleToClient(control.RectangleToScreen(control.ClientRectangle))), name + " lies inside the window");
            }

            leagues.SelectedItem = "Standard";
            // Changing the league triggers a reload and writes that league's state file under
            // WorkFolder/Settings.
            Assert.True(Pump(() => File.Exists(Path.Combine(WorkFolder, "Settings", "economy-Poe1-Standard.json")) && grid.Rows.Count == 24, 20000));
            // The price rises hour by hour: the sparkline ends higher than it starts.
            var sparkline = Get<Panel>(form, "panel12");
            var drawn = new System.Drawing.Bitmap(sparkline.Width, sparkline.Height);
            sparkline.DrawToBitmap(drawn, new System.Drawing.Rectangle(0, 0, drawn.Width, drawn.Height));
            // Returns the topmost pixel in a column that is strongly red with little green, which
            // is taken to be the line; a smaller y is higher on screen.
            Func<int, int> lineAt = x => Enumerable.Range(0, drawn.Height).First(y => drawn.GetPixel(x, y).R > 200 && drawn.GetPixel(x, y).G < 100);
            Assert.True(lineAt(drawn.Width - 2) < lineAt(1), "rising line");
            Click(form, "btnClose_Click");
            Assert.True(form.IsDisposed);

            // A currency with no price in the league leaves an empty window that still paints.
            var unknown = main.OpenCurrencyHistory("nosuch");
            // Waits until the form has loaded its history, then paints the sparkline; the drawing
            // must not throw while the grid has no rows.
            Assert.True(Pump(() => Get<List<HourlyMarketPrice>>(unknown, "_lastHistory").Count > 1, 20000));
            Get<Panel>(unknown, "panel12").DrawToBitmap(drawn, new System.Drawing.Rectangle(0, 0, drawn.Width, drawn.Height));
            Assert.Equal(0, Get<DataGridView>(unknown, "dgvHistory").Rows.Count);

            // A league chosen before the league list has come (a first start) stays chosen.
            typeof(PoeEconomyClient).GetField("knownLeagues", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            // SetCurrency runs before Show, so the league is chosen while the list is still empty,
            // and it must still be selected once the list arrives.
            var chosen = new CurrencyHistoryForm(main.EconomyClient);
            chosen.SetCurrency("Standard", "divine");
            chosen.Show(main);
            Assert.True(Pump(() => Get<ComboBox>(chosen, "cmbLeague").Items.Count > 0 && Get<DataGridView>(chosen, "dgvHistory").Rows.Count == 24, 20000));
            Assert.Equal("Standard", Get<ComboBox>(chosen, "cmbLeague").SelectedItem);
        }
    }
}

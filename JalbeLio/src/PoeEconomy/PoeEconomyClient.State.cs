/*
 * Keeps one league's hourly currency-exchange snapshots for one game. Each snapshot is upserted
 * into a list ordered by hour id, trimmed to the newest maxCacheHours hours, and saved to or
 * loaded from the state file, with snapshotLock guarding the list. Snapshots are built from an
 * exchange reply's markets into pair rates, traded volumes and core prices in the base currency.
 * Prices are then resolved from those core prices, either directly or through another currency.
 * Window helpers count back from the newest cached hour or from the newest hour the exchange has
 * finished, 24 hours behind the current one. The known-league list is static and shared by all
 * clients, while other leagues' history goes through child clients cached per league.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace PoeEconomy
{
    /// <summary>
    /// The client's hour arithmetic, its cache of hourly snapshots (kept in the state file and
    /// trimmed to MaxCacheHours), the snapshot builders and the price resolution.
    /// </summary>
    public sealed partial class PoeEconomyClient
    {
        /// <summary>
        /// A full window is one day of hourly snapshots.
        /// </summary>
        public const int RollingExchangeHours = 24;

        /// <summary>
        /// Used whenever a league argument is blank or white space; see ResolveLeague.
        /// </summary>
        public const string DefaultLeague = "Standard";

        /// <summary>
        /// Written into every state file. LoadCachedSnapshots ignores a file whose version differs,
        /// so raising this number makes every older file be ignored.
        /// </summary>
        private const int StateVersion = 1;

        /// <summary>
        /// The base of both hour ids and next_change_id, which count from the Unix epoch in UTC.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Guards the two static fields below, which every client in the process shares.
        /// </summary>
        private static readonly object KnownLeaguesLock = new object();
        private static List<string> knownLeagues;
        /// <summary>
        /// The game whose leagues knownLeagues holds; null until a list is first loaded or reset.
        /// </summary>
        private static PoeGame? knownLeaguesGame;

        /// <summary>
        /// Child clients for other leagues, created by GetCurrencyHistoryAsync and reused on later
        /// calls. Keys ignore case, so "standard" and "Standard" share one client. The dictionary
        /// is locked on itself.
        /// </summary>
        private readonly Dictionary<string, PoeEconomyClient> leagueClients = new Dictionary<string, PoeEconomyClient>(StringComparer.OrdinalIgnoreCase);

        private static HttpClient CreateHttpClient()
        {
            // Each call makes a new client with an eight second timeout.
            return new HttpClient { Timeout = TimeSpan.FromSeconds(8) };
        }

        private static JavaScriptSerializer CreateSerializer()
        {
            // Raises the serializer's length limit to the largest int, so a state file holding
            // many hours is read and written whole.
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        }

        private static void DebugTrace(string message)
        {
            // Debug.WriteLine is compiled only into builds that define DEBUG, so these traces are
            // absent from release builds.
            System.Diagnostics.Debug.WriteLine(message);
        }

        /// <summary>
        /// Hour ids count whole hours since 1970-01-01 UTC, so an id times 3600 is its Unix time.
        /// </summary>
        private static long GetExchangeHourStart(DateTime utc)
        {
            // Floor gives the hour that contains the moment: 2.5 hours after the epoch is id 2.
            // DateTime subtraction ignores Kind, so a local-time argument is not converted to UTC.
            return (long)Math.Floor((utc - UnixEpoch).TotalSeconds / 3600.0);
        }

        private static DateTime HourIdToUtc(long hourId)
        {
            // The inverse for whole hours: id 2 gives 02:00 UTC on the epoch day.
            return UnixEpoch.AddHours(hourId);
        }

        private static string NormalizePoeEconomyApiUrl(string url)
        {
            // Lets an appSettings entry send economy calls to another host while keeping the path.
            return JalbeLio.SiteAddresses.Resolve(url);
        }

        private static string ResolveLeague(string league)
        {
            // Trimming makes " Standard " and "Standard" name the same league.
            return string.IsNullOrWhiteSpace(league) ? DefaultLeague : league.Trim();
        }

        /// <summary>
        /// The known leagues belong to one game; another game's client starts the list afresh.
        /// </summary>
        private static void EnsureGameMatchesLeagueList(PoeGame game, string league)
        {
            lock (KnownLeaguesLock)
            {
                // Clearing the list here makes the next EnsureKnownLeaguesAsync fetch again for
                // the new game.
                if (knownLeaguesGame != game)
                {
                    knownLeagues = null;
                    knownLeaguesGame = game;
                }
            }
        }

        private static void ValidateBaseCurrency(PoeBaseCurrency currency)
        {
            // Every price here is keyed by the base id, so a blank id could never match and is
            // refused early.
            if (currency == null || string.IsNullOrWhiteSpace(currency.Id))
            {
                throw new InvalidOperationException("The game has no base currency to price in.");
            }
        }

        /// <summary>
        /// Without a fixed window and with cleanup on, the window is the last day of the cache:
        /// hours 0 to 23 back from the newest cached hour.
        /// </summary>
        private void NormalizeQueryWindowRange()
        {
            this.cleanupStartHour = 0;
            // The window cannot reach hours the cache has trimmed. For example, maxCacheHours 12
            // gives hours 0 to 11 back, while 48 gives 0 to 23.
            this.cleanupEndHour = Math.Min(RollingExchangeHours, this.maxCacheHours) - 1;
        }

        /// <summary>
        /// Consecutive cached hours ending at the newest one.
        /// </summary>
        private int GetAvailableTailHours()
        {
            lock (this.snapshotLock)
            {
                // A set makes each membership test cheap and folds duplicate hour ids together.
                var hours = new HashSet<long>(this.snapshots.Select(snapshot => snapshot.HourId));
                int count = 0;
                long newest = hours.Count == 0 ? -1 : hours.Max();
                // Walks back one hour at a time from the newest. Cached hours 10, 11, 12 and 14
                // give 1 because 13 is missing; 10, 11 and 12 give 3. An empty cache gives 0.
                while (newest >= 0 && hours.Contains(newest - count))
                {
                    count++;
                }
                // The count is also kept in availableTailHours, which TrimCacheLocked refreshes
                // through this call.
                this.availableTailHours = count;
                return count;
            }
        }

        /// <summary>
        /// First and last hour id of the query window, counted back from the newest cached hour;
        /// null when nothing is cached.
        /// </summary>
        private Tuple<long, long> GetQueryWindowRange()
        {
            long newest = GetLatestCachedHour();
            int hours = this.EffectiveQueryWindowHours;
            // An empty cache or a non-positive EffectiveQueryWindowHours gives no window.
            if (newest < 0 || hours <= 0)
            {
                return null;
            }
            if (this.historyDays <= 0 && this.cleanupCachedDataEnabled)
            {
                // For example, newest 1000 with cleanup hours 0 to 23 gives ids 977 to 1000.
                return Tuple.Create(newest - this.cleanupEndHour, newest - this.cleanupStartHour);
            }
            // Otherwise the window is the last hours ids, both ends included: newest 1000 and 48
            // hours give 953 to 1000.
            return Tuple.Create(newest - hours + 1L, newest);
        }

        private long GetLatestCachedHour()
        {
            lock (this.snapshotLock)
            {
                // -1 marks an empty cache, which callers test with < 0.
                return this.snapshots.Count == 0 ? -1L : this.snapshots.Max(snapshot => snapshot.HourId);
            }
        }

        /// <summary>
        /// The newest cached hour with usable data; with none, the newest hour the exchange has
        /// finished, a day behind the current hour.
        /// </summary>
        private long GetLatestCompleteCachedHour()
        {
            lock (this.snapshotLock)
            {
                // Only snapshots with a positive rate or core price count, so an hour cached
                // without data does not move the result.
                var complete = this.snapshots.Where(snapshot => HasAnyUsableData(snapshot, IsValidExchangeRate)).ToList();
                // For example, with nothing usable and a current hour id of 480030, the result is
                // 480006.
                return complete.Count > 0
                    ? complete.Max(snapshot => snapshot.HourId)
                    : GetExchangeHourStart(DateTime.UtcNow) - RollingExchangeHours;
            }
        }

        /// <summary>
        /// Hours the exchange has finished since the newest cached one, at most the window; the
        /// whole window when nothing is cached.
        /// </summary>
        private int GetRollingNewHours(int maxWindowHours)
        {
            // The exchange's newest finished hour is taken to be 24 hours behind the current one.
            long latest = GetExchangeHourStart(DateTime.UtcNow) - RollingExchangeHours;
            long cached = GetLatestCachedHour();
            if (cached < 0)
            {
                // With nothing cached the whole window is new; a negative window is clamped to 0.
                return Math.Max(maxWindowHours, 0);
            }
            // For example, current hour 480030 gives latest 480006. Cached 480000 with a window of
            // 24 gives 6 new hours, and a cache already at or past latest gives 0.
            return (int)Math.Max(0L, Math.Min(maxWindowHours, latest - cached));
        }

        private void ResetState()
        {
            // The snapshots and the tail count change together under the lock; the timestamps are
            // cleared after it is released.
            lock (this.snapshotLock)
            {
                this.snapshots.Clear();
                this.availableTailHours = 0;
            }
            this.lastUpdateUtc = null;
            this.lastSuccessfulHourTimestampUtc = null;
            this.nextAutomaticUpdateUtc = null;
        }

        /// <summary>
        /// Replaces the snapshot of the same hour or adds it; the list stays ordered by hour.
        /// Called under snapshotLock.
        /// </summary>
        private void UpsertSnapshot(HourlyExchangeSnapshot snapshot)
        {
            // Removing first keeps at most one snapshot per hour, so the last one upserted for an
            // hour wins.
            this.snapshots.RemoveAll(existing => existing.HourId == snapshot.HourId);
            this.snapshots.Add(snapshot);
            // Sorting after each add keeps the order even when hours arrive out of sequence, as
            // they may from a state file.
            this.snapshots.Sort((a, b) => a.HourId.CompareTo(b.HourId));
        }

        /// <summary>
        /// Keeps the newest MaxCacheHours hours. Called under snapshotLock.
        /// </summary>
        private void TrimCacheLocked()
        {
            if (this.snapshots.Count > 0)
            {
                long newest = this.snapshots.Max(snapshot => snapshot.HourId);
                // For example, maxCacheHours 48 and newest 1000 remove hours up to 952, leaving
                // 953 to 1000. Gaps are not filled, so fewer than 48 snapshots may remain.
                this.snapshots.RemoveAll(snapshot => snapshot.HourId <= newest - this.maxCacheHours);
            }
            // Refreshes availableTailHours, because trimming or upserting can change the run of
            // consecutive hours.
            GetAvailableTailHours();
        }

        private List<HourlyExchangeSnapshot> CollectSnapshotsInRange(long firstHour, long lastHour)
        {
            lock (this.snapshotLock)
            {
                // Both ends are included. The result is a new list, so callers may use it after
                // the lock is released.
                return this.snapshots.Where(snapshot => snapshot.HourId >= firstHour && snapshot.HourId <= lastHour).OrderBy(snapshot => snapshot.HourId).ToList();
            }
        }

        private List<HourlyExchangeSnapshot> CollectCachedExchangeDataInRange(long firstHour, long lastHour)
        {
            // Drops hours in the range that hold no positive rate or core price.
            return CollectSnapshotsInRange(firstHour, lastHour).Where(snapshot => HasAnyUsableData(snapshot, IsValidExchangeRate)).ToList();
        }

        private static bool IsValidExchangeRate(decimal rate)
        {
            // Zero and negative values count as missing data.
            return rate > 0;
        }

        private static bool HasAnyUsableData(HourlyExchangeSnapshot snapshot, Func<decimal, bool> isValid)
        {
            // Either table is enough: a snapshot with only Rates or only Core still counts.
            return snapshot != null
                && ((snapshot.Rates != null && snapshot.Rates.Values.Any(isValid)) || (snapshot.Core != null && snapshot.Core.Values.Any(isValid)));
        }

        private HourlyExchangeSnapshot GetLatestSnapshotForCurrentMarketPrices(DateTime fetchedAtUtc)
        {
            lock (this.snapshotLock)
            {
                // Snapshots timed later than fetchedAtUtc are skipped, so a price never comes from
                // data newer than its fetch time. The newest remaining usable hour wins.
                return this.snapshots
                    .Where(snapshot => snapshot.Time <= fetchedAtUtc && HasAnyUsableData(snapshot, IsValidExchangeRate))
                    .OrderByDescending(snapshot => snapshot.HourId)
                    .FirstOrDefault();
            }
        }

        private RollingUpdateResult BuildRollingResult(int updatedHours)
        {
            int cachedHours;
            lock (this.snapshotLock)
            {
                // The count is read under the lock, because another thread may be upserting or
                // trimming.
                cachedHours = this.snapshots.Count;
            }
            // Refreshed is true only when at least one hour was downloaded.
            return new RollingUpdateResult
            {
                DownloadedHours = updatedHours,
                CachedHours = cachedHours,
                WindowStartUtc = this.WindowStartUtc,
                WindowEndUtc = this.WindowEndUtc,
                LastUpdateUtc = this.lastUpdateUtc,
                Refreshed = updatedHours > 0,
                PriceCount = GetCurrentMarketPrices().Count
            };
        }

        /// <summary>
        /// Reads the state file; one of another version, server, game or league is not this
        /// client's cache and is left alone.
        /// </summary>
        private void LoadCachedSnapshots()
        {
            if (!File.Exists(this.stateFilePath))
            {
                // A missing file leaves the cache as it is.
                return;
            }
            RollingExchangeState state;
            try
            {
                state = CreateSerializer().Deserialize<RollingExchangeState>(File.ReadAllText(this.stateFilePath));
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException || ex is IOException)
            {
                // An unreadable or malformed file is traced and skipped instead of thrown, and the
                // cache is left untouched.
                DebugTrace("[JalbeLio][PoeEconomyClient.LoadCachedSnapshots] unreadable state file " + this.stateFilePath + ": " + ex.Message);
                return;
            }
            // A file for another version, server, game or league is ignored, with league names
            // compared without case, so caches are never mixed.
            if (state == null || state.Version != StateVersion || state.ServerIndex != this.ServerIndex || state.Game != this.game
                || !string.Equals(state.League, this.league, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            lock (this.snapshotLock)
            {
                // Clearing first makes the file replace what is in memory rather than merge with
                // it. UpsertSnapshot then collapses duplicate hours in the file to the last one.
                this.snapshots.Clear();
                foreach (var snapshot in state.Snapshots ?? new List<HourlyExchangeSnapshot>())
                {
                    UpsertSnapshot(snapshot);
                }
                // Trimming applies the current maxCacheHours, which may be smaller than the one
                // the file was written with.
                TrimCacheLocked();
            }
            // This is reached only when the file matched, so a rejected file keeps the previous
            // lastUpdateUtc.
            this.lastUpdateUtc = state.LastUpdateUtc;
        }

        private void SaveCachedSnapshots()
        {
            RollingExchangeState state;
            lock (this.snapshotLock)
            {
                // The snapshot list is copied under the lock; serializing and writing happen after
                // it is released. historyDays is stored as InitialHours.
                state = new RollingExchangeState
                {
                    Version = StateVersion,
                    ServerIndex = this.ServerIndex,
                    Game = this.game,
                    League = this.league,
                    InitialHours = this.historyDays,
                    LastUpdateUtc = this.lastUpdateUtc,
                    Snapshots = this.snapshots.ToList()
                };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(this.stateFilePath));
            // IO or access errors are not caught here and reach the caller.
            File.WriteAllText(this.stateFilePath, CreateSerializer().Serialize(state));
        }

        /// <summary>
        /// The newer reply gives the start of the next hour as next_change_id (Unix seconds), so
        /// its snapshot is the hour before; without it the hour's own start is kept.
        /// </summary>
        private static DateTime ResolveExchangeSnapshotTimeUtc(ExchangeResponse response, DateTime hourStartUtc, out string timestampSource)
        {
            if (response.next_change_id > 0)
            {
                timestampSource = "next_change_id";
                // For example, next_change_id 10800 marks the start of hour 3, so the snapshot
                // time is 7200 seconds, the start of hour 2.
                return UnixEpoch.AddSeconds(response.next_change_id - 3600L);
            }
            // The source label records which rule set the time.
            timestampSource = "hour_id_x3600";
            return hourStartUtc;
        }

        private static string PrimaryOf(ExchangeMarket market)
        {
            // Replies spell the field either primaryId or primary_id; the camel-case spelling wins
            // when both are set.
            return market.primaryId ?? market.primary_id;
        }

        private static string SecondaryOf(ExchangeMarket market)
        {
            return market.secondaryId ?? market.secondary_id;
        }

        private static IEnumerable<ExchangeMarket> AllMarkets(ExchangeResponse response, List<ExchangeMarket> markets, List<ExchangeMarket> marketsRel)
        {
            // Markets from both lists and the reply's result are taken together. A null response
            // or result adds nothing and null entries are dropped, but the two lists themselves
            // must not be null.
            return markets.Concat(marketsRel).Concat(response?.result ?? new List<ExchangeMarket>()).Where(market => market != null);
        }

        /// <summary>
        /// How many of the secondary currency one of the primary buys, from one ratio table
        /// (amounts keyed by currency id); null without both amounts.
        /// </summary>
        private static decimal? RatioOf(Dictionary<string, long> ratio, string primaryId, string secondaryId)
        {
            long primary, secondary;
            // For example, a ratio table {divine: 1, chaos: 150} with primary divine and secondary
            // chaos gives 150 chaos per divine. A missing id or a zero amount gives null instead
            // of dividing by zero.
            return ratio != null && primaryId != null && secondaryId != null
                && ratio.TryGetValue(primaryId, out primary) && ratio.TryGetValue(secondaryId, out secondary) && primary > 0 && secondary > 0
                ? (decimal)secondary / primary
                : (decimal?)null;
        }

        /// <summary>
        /// The market's rate: the mean of its lowest and highest ratios.
        /// </summary>
        private static decimal? MarketRate(ExchangeMarket market)
        {
            // Each side that cannot be read is left out, so one usable ratio is used alone.
            var rates = new[] { RatioOf(market.lowest_ratio, PrimaryOf(market), SecondaryOf(market)), RatioOf(market.highest_ratio, PrimaryOf(market), SecondaryOf(market)) }
                .Where(rate => rate.HasValue).Select(rate => rate.Value).ToList();
            // For example, lowest 150 and highest 160 give 155, while a lowest of 150 alone gives
            // 150.
            return rates.Count == 0 ? (decimal?)null : rates.Average();
        }

        private static Dictionary<string, long> BuildVolumes(List<ExchangeMarket> markets, List<ExchangeMarket> marketsRel)
        {
            var volumes = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
            // Only markets and marketsRel are counted here, not the reply's result list.
            foreach (var market in markets.Concat(marketsRel).Where(market => market?.volume_traded != null))
            {
                foreach (var traded in market.volume_traded)
                {
                    long current;
                    // TryGetValue leaves current at 0 for a new id, so the first amount starts the
                    // sum. Amounts for one id add up over all markets, ignoring case.
                    volumes.TryGetValue(traded.Key, out current);
                    volumes[traded.Key] = current + traded.Value;
                }
            }
            return volumes;
        }

        private static Dictionary<string, decimal> BuildRates(ExchangeResponse response, List<ExchangeMarket> markets, List<ExchangeMarket> marketsRel)
        {
            var rates = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            foreach (var market in AllMarkets(response, markets, marketsRel))
            {
                decimal? rate = MarketRate(market);
                // A null rate compares false, so markets without a readable ratio are skipped.
                if (rate > 0)
                {
                    // Keyed as primary|secondary; when two markets share a pair, the later one's
                    // rate replaces the earlier.
                    rates[PrimaryOf(market) + "|" + SecondaryOf(market)] = rate.Value;
                }
            }
            return rates;
        }

        /// <summary>
        /// Each currency traded against the base currency, valued in it; the base itself is 1.
        /// </summary>
        private Dictionary<string, decimal> BuildCorePrices(ExchangeResponse response, List<ExchangeMarket> markets, List<ExchangeMarket> marketsRel)
        {
            var core = new Dictionary<string, decimal>(StringComparer.OrdinalIgnoreCase);
            // Only markets that IsExchangeCurrency accepts are used.
            foreach (var market in AllMarkets(response, markets, marketsRel).Where(IsExchangeCurrency))
            {
                decimal? rate = MarketRate(market);
                if (!(rate > 0))
                {
                    continue;
                }
                // RatioOf gives secondary per primary, so when the base is the primary currency
                // the value is inverted.
                bool basePrimary = string.Equals(PrimaryOf(market), this.baseCurrency.Id, StringComparison.OrdinalIgnoreCase);
                // For example, with chaos as base, a chaos-to-divine market at 0.00625 gives
                // divine 160, and a divine-to-chaos market at 160 gives divine 160 directly. A
                // later market for the same currency replaces the earlier value.
                core[basePrimary ? SecondaryOf(market) : PrimaryOf(market)] = basePrimary ? 1m / rate.Value : rate.Value;
                // The base entry is written only inside the loop, so a reply with no usable market
                // yields an empty table.
                core[this.baseCurrency.Id] = 1m;
            }
            return core;
        }

        private static decimal? RateOf(HourlyExchangeSnapshot snapshot, string primaryId, string secondaryId)
        {
            decimal rate;
            // Tries the pair as stored, then the reverse pair inverted. With only divine|chaos at
            // 160, asking chaos against divine gives 1/160.
            if (snapshot.Rates != null && snapshot.Rates.TryGetValue(primaryId + "|" + secondaryId, out rate) && rate > 0)
            {
                return rate;
            }
            if (snapshot.Rates != null && snapshot.Rates.TryGetValue(secondaryId + "|" + primaryId, out rate) && rate > 0)
            {
                return 1m / rate;
            }
            return null;
        }

        /// <summary>
        /// The currency's value in whole base units: directly from the core prices, else through
        /// a currency that has one; 0 when it cannot be priced.
        /// </summary>
        private long ResolveExchangeValue(HourlyExchangeSnapshot snapshot, string baseCurrencyId, string marketId)
        {
            string id = NormalizeMarketId(marketId);
            // The base currency is worth exactly 1 without any lookup.
            if (string.Equals(id, baseCurrencyId, StringComparison.OrdinalIgnoreCase))
            {
                return 1L;
            }
            decimal value;
            if (snapshot.Core != null && snapshot.Core.TryGetValue(id, out value))
            {
                // Rounded away from zero to whole base units: 2.5 becomes 3 and 0.4 becomes 0, so
                // a currency worth under half a base unit resolves to 0.
                return (long)Math.Round(value, MidpointRounding.AwayFromZero);
            }
            // The indirect path uses the first core entry, in enumeration order, that has a rate
            // with the currency. For example, a rate of 0.5 to a core currency worth 160 gives 80.
            foreach (var through in snapshot.Core ?? new Dictionary<string, decimal>())
            {
                decimal? rate = RateOf(snapshot, id, through.Key);
                if (rate.HasValue)
                {
                    return (long)Math.Round(rate.Value * through.Value, MidpointRounding.AwayFromZero);
                }
            }
            return 0L;
        }

        private long GetExchangeVolume(HourlyExchangeSnapshot snapshot, string marketId)
        {
            long volume;
            // A missing table or an unknown id gives 0.
            return snapshot.Volumes != null && snapshot.Volumes.TryGetValue(NormalizeMarketId(marketId) ?? "", out volume) ? volume : 0L;
        }

        /// <summary>
        /// Base currency for one of the currency in a market of the two; -1 without such a market.
        /// </summary>
        private decimal ResolveExchangeDirectRate(HourlyExchangeSnapshot snapshot, string baseCurrencyId, string marketId)
        {
            // Uses only pair rates, not core prices, so a currency priced only through Core gets
            // -1.
            return RateOf(snapshot, NormalizeMarketId(marketId), baseCurrencyId) ?? -1m;
        }

        /// <summary>
        /// Every market is priced in the base currency.
        /// </summary>
        private string ExchangeCurrencyById(string marketId)
        {
            return this.baseCurrency.Id;
        }

        private string BuildExchangeRoute(string baseCurrencyId, string marketId)
        {
            // For example, a normalized id divine with base chaos gives divine->chaos.
            return NormalizeMarketId(marketId) + "->" + baseCurrencyId;
        }

        /// <summary>
        /// The volume-weighted mean of the candidates with a value (a plain mean when none was
        /// traded) and their total volume. The base currency is worth 1. False without any value.
        /// </summary>
        private bool TryGetFallbackAveragePrice(List<PriceCandidate> prices, string normalizedMarketId, out decimal averagePrice, out long volume)
        {
            // Candidates with BaseValue 0, the unpriced result of ResolveExchangeValue, are left
            // out of both the mean and the volume.
            var priced = prices.Where(price => price.BaseValue > 0).ToList();
            // Negative volumes count as 0. The volume is summed before the base check, so the base
            // currency also reports its traded volume.
            volume = priced.Sum(price => Math.Max(0L, price.ItemVolume));
            if (priced.Count == 0)
            {
                averagePrice = 0m;
                return false;
            }
            if (string.Equals(normalizedMarketId, this.baseCurrency.Id, StringComparison.OrdinalIgnoreCase))
            {
                averagePrice = 1m;
                return true;
            }
            // For example, values 100 with volume 3 and 110 with volume 1 give (300 + 110) / 4 =
            // 102.5; with no volume at all, the plain mean 105 is used.
            averagePrice = volume > 0
                ? priced.Sum(price => price.BaseValue * Math.Max(0L, price.ItemVolume)) / volume
                : priced.Average(price => price.BaseValue);
            return true;
        }

        /// <summary>
        /// One price candidate per currency of the snapshot, keyed by its id.
        /// </summary>
        private Dictionary<string, List<PriceCandidate>> BuildAveragePriceGroups(HourlyExchangeSnapshot snapshot)
        {
            // Every currency with a volume or a core price gets a group. Distinct with the
            // ignore-case comparer keeps ToDictionary from meeting duplicate keys.
            var ids = (snapshot.Volumes?.Keys ?? Enumerable.Empty<string>()).Concat(snapshot.Core?.Keys ?? Enumerable.Empty<string>()).Distinct(StringComparer.OrdinalIgnoreCase);
            // Each group holds one candidate, built from this snapshot only.
            return ids.ToDictionary(id => id, id => new List<PriceCandidate>
            {
                new PriceCandidate
                {
                    BaseValue = ResolveExchangeValue(snapshot, this.baseCurrency.Id, id),
                    ItemVolume = GetExchangeVolume(snapshot, id),
                    DirectRate = ResolveExchangeDirectRate(snapshot, this.baseCurrency.Id, id),
                    ExchangeCurrencyId = ExchangeCurrencyById(id),
                    Route = BuildExchangeRoute(this.baseCurrency.Id, id)
                }
            }, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Loads the leagues of the game once, from the web API.
        /// </summary>
        public async Task EnsureKnownLeaguesAsync()
        {
            lock (KnownLeaguesLock)
            {
                // A list already loaded for this game means nothing to do.
                if (knownLeagues != null && knownLeaguesGame == this.game)
                {
                    return;
                }
            }
            // The fetch runs outside the lock, so two first calls may both fetch; the one that
            // finishes last sets the list.
            var leagues = await new ExileNET.API.ExileAPI(null, "JalbeLio").GetAllLeaguesAsync().ConfigureAwait(false);
            lock (KnownLeaguesLock)
            {
                // Empty ids are dropped and duplicates removed.
                knownLeagues = leagues.Select(league => league.Id).Where(id => !string.IsNullOrEmpty(id)).Distinct().ToList();
                knownLeaguesGame = this.game;
            }
        }

        public async Task<List<string>> GetAllLeaguesAsync()
        {
            await EnsureKnownLeaguesAsync().ConfigureAwait(false);
            lock (KnownLeaguesLock)
            {
                // Returns a copy, so callers can change it without touching the shared list.
                return knownLeagues.ToList();
            }
        }

        /// <summary>
        /// The hourly rows of one currency in a league (this client's or another's), brought up to
        /// date first; force backfills. Each row carries the hour's market data points.
        /// </summary>
        public async Task<List<HourlyMarketPrice>> GetCurrencyHistoryAsync(string currencyId, string league, bool force)
        {
            PoeEconomyClient client = this;
            // Another league, after ResolveLeague, is served by its own child client; this
            // client's own league uses this client.
            if (!string.Equals(ResolveLeague(league), this.league, StringComparison.OrdinalIgnoreCase))
            {
                lock (this.leagueClients)
                {
                    if (!this.leagueClients.TryGetValue(ResolveLeague(league), out client))
                    {
                        // The child takes this client's history days, cleanup setting and cache
                        // size, and is stored under the child's League.
                        client = new PoeEconomyClient(this.historyDays, this.cleanupCachedDataEnabled, league, this.maxCacheHours);
                        this.leagueClients[client.League] = client;
                    }
                }
            }
            // IsInitialized is read before the update, to tell whether this call is the first
            // fill.
            bool wasEmpty = !client.IsInitialized;
            await client.UpdateRollingWindowAsync(RollingExchangeHours, force).ConfigureAwait(false);
            // The first fill brings the bootstrap hour only; the next brings the window after it.
            if (wasEmpty && client.IsInitialized)
            {
                await client.UpdateRollingWindowAsync(RollingExchangeHours, force).ConfigureAwait(false);
            }
            // GetHistory supplies the rows, then AddHourDetails fills in each row's points and
            // volumes from the matching snapshot.
            var history = client.GetHistory(currencyId);
            client.AddHourDetails(history);
            return history;
        }

        private void AddHourDetails(List<HourlyMarketPrice> history)
        {
            foreach (var row in history)
            {
                HourlyExchangeSnapshot snapshot;
                lock (this.snapshotLock)
                {
                    // Rows are matched to snapshots by exact Time; a row with no snapshot at that
                    // time keeps its values.
                    snapshot = this.snapshots.FirstOrDefault(candidate => candidate.Time == row.Time);
                }
                if (snapshot == null)
                {
                    continue;
                }
                string id = NormalizeMarketId(row.RequestedMarketId);
                var points = new List<decimal>();
                var volumes = new List<decimal>();
                decimal baseVolume = 0m;
                // Both item lists of the snapshot are scanned, keeping only markets that
                // IsExchangeCurrency accepts.
                foreach (var market in (snapshot.Items ?? new List<ExchangeMarket>()).Concat(snapshot.ItemsRel ?? new List<ExchangeMarket>()).Where(IsExchangeCurrency))
                {
                    bool basePrimary = string.Equals(PrimaryOf(market), this.baseCurrency.Id, StringComparison.OrdinalIgnoreCase);
                    string other = basePrimary ? SecondaryOf(market) : PrimaryOf(market);
                    // Only markets between the base and the requested currency are used, matched
                    // without case.
                    if (!string.Equals(other, id, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    foreach (var ratio in new[] { market.lowest_ratio, market.highest_ratio })
                    {
                        decimal? rate = RatioOf(ratio, PrimaryOf(market), SecondaryOf(market));
                        if (rate > 0)
                        {
                            // Each usable ratio becomes a point in base units per one of the
                            // currency: a base-primary market at 0.00625 gives 160.
                            points.Add(basePrimary ? 1m / rate.Value : rate.Value);
                        }
                    }
                    long traded;
                    if (market.volume_traded != null && market.volume_traded.TryGetValue(id, out traded))
                    {
                        // Traded amounts of the currency are kept per market, while the base
                        // currency's amounts are summed separately.
                        volumes.Add(traded);
                    }
                    if (market.volume_traded != null && market.volume_traded.TryGetValue(this.baseCurrency.Id, out traded))
                    {
                        baseVolume += traded;
                    }
                }
                row.SparkLineMetadata = points;
                // Without points or volumes these fields are null, not 0, so an hour with no
                // market data shows as empty; a base volume of 0 is left null as well.
                row.MinValue = points.Count > 0 ? points.Min() : (decimal?)null;
                row.MaxValue = points.Count > 0 ? points.Max() : (decimal?)null;
                row.VolumePrimaryValue = volumes.Count > 0 ? volumes.Sum() : (decimal?)null;
                row.VolumeSecondaryValue = baseVolume > 0 ? baseVolume : (decimal?)null;
                row.MinVolumeValue = volumes.Count > 0 ? volumes.Min() : (decimal?)null;
                row.MaxVolumeValue = volumes.Count > 0 ? volumes.Max() : (decimal?)null;
            }
        }
    }
}

/*
 * Keeps an in-memory cache of hourly exchange snapshots for one configured game, league and base
 * currency, and turns it into current prices and per-item price histories. The constructor
 * validates its arguments, resolves the league and base currency, then loads cached snapshots.
 * UpdateRollingWindowAsync chooses an hour range, and FetchAndCacheHourRangeAsync fetches each
 * hour in turn through FetchSnapshotAsync and GetResponseStringAsync, upserting it into the shared
 * list. The list is then trimmed and saved. The snapshot list is guarded by snapshotLock, and
 * updateSemaphore lets only one update run at a time. The readers (GetCurrentMarketPrices,
 * GetHistory and the window properties) work from that list through GetQueryWindowRange.
 */
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace PoeEconomy
{
    public sealed partial class PoeEconomyClient
    {
        /// <summary>
        /// One HttpClient, built by CreateHttpClient, is shared by every instance of the client and
        /// reused for every request.
        /// </summary>
        private static readonly HttpClient SharedHttpClient = CreateHttpClient();

        /// <summary>
        /// Holds the queryWindowHours constructor argument. Zero or less means the window size is
        /// taken from the cached data instead, as EffectiveQueryWindowHours shows.
        /// </summary>
        private readonly int historyDays;
        private readonly PoeGame game;
        private readonly string league;
        private readonly PoeBaseCurrency baseCurrency;
        private readonly string stateFilePath;
        private readonly int maxCacheHours;
        /// <summary>
        /// Has a count of one, so only one UpdateRollingWindowAsync call, including one started by
        /// ForceHourlyRefresh, can choose and fetch hours at a time.
        /// </summary>
        private readonly SemaphoreSlim updateSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Guards snapshots. IsInitialized reads the list under this lock, and hour upserts and
        /// cache trimming write it under the same lock.
        /// </summary>
        private readonly object snapshotLock = new object();
        private readonly List<HourlyExchangeSnapshot> snapshots = new List<HourlyExchangeSnapshot>();
        private int availableTailHours;
        /// <summary>
        /// Together with cleanupEndHour, this forms an inclusive hour range.
        /// EffectiveQueryWindowHours counts it as end - start + 1, so a start of 100 and an end of
        /// 123 gives 24 hours.
        /// </summary>
        private int cleanupStartHour;
        private int cleanupEndHour;
        private bool cleanupCachedDataEnabled;
        /// <summary>
        /// Set only when an update fetched at least one hour. CacheAge and LastUpdateTime are
        /// derived from it.
        /// </summary>
        private DateTime? lastUpdateUtc;
        /// <summary>
        /// Stamped after every hour that is upserted, even when a later hour in the same range
        /// fails.
        /// </summary>
        private DateTime? lastSuccessfulHourTimestampUtc;
        private DateTime? nextAutomaticUpdateUtc;

        /// <summary>
        /// Fields are assigned in dependency order. The game is read first, because league
        /// checking, the state file path and the base currency all depend on it. The cache is
        /// loaded last, after the window range has been normalized.
        /// </summary>
        public PoeEconomyClient(int queryWindowHours, bool cleanupCachedData, string league, int maxCacheHours = 72)
        {
            // Zero is allowed and means the window size comes from the cached data rather than a
            // fixed size.
            if (queryWindowHours < 0)
            {
                throw new ArgumentOutOfRangeException("queryWindowHours", "Query window cannot be negative.");
            }

            // The cache must hold at least a full day of hours, for example the default of 72.
            if (maxCacheHours < 24)
            {
                throw new ArgumentOutOfRangeException("maxCacheHours", "Cache hours must be at least 24.");
            }

            this.historyDays = queryWindowHours;
            this.cleanupCachedDataEnabled = cleanupCachedData;
            this.game = PoeEconomyApi.GetConfiguredGame();
            this.league = ResolveLeague(league);
            EnsureGameMatchesLeagueList(this.game, this.league);
            this.stateFilePath = PoeEconomyApi.GetStateFilePath(this.game, this.league);
            this.baseCurrency = PoeGameCatalog.GetBaseCurrency(this.game);
            ValidateBaseCurrency(this.baseCurrency);
            this.maxCacheHours = maxCacheHours;
            NormalizeQueryWindowRange();
            LoadCachedSnapshots();
        }

        /// <summary>
        /// True only when at least one cached snapshot passes HasAnyUsableData with
        /// IsValidExchangeRate. An empty cache, or one holding only unusable hours, reports false,
        /// and this sends UpdateRollingWindowAsync down the bootstrap path.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                lock (this.snapshotLock)
                {
                    return this.snapshots.Any(snapshot => HasAnyUsableData(snapshot, IsValidExchangeRate));
                }
            }
        }

        public int QueryWindowHours
        {
            get
            {
                return this.historyDays;
            }
        }

        /// <summary>
        /// Without a fixed window, it uses the cleanup range when cleanup is on, clamped at zero,
        /// or else all available tail hours. With a fixed window it is capped by what is available:
        /// historyDays 48 with 30 tail hours gives 30.
        /// </summary>
        public int EffectiveQueryWindowHours
        {
            get
            {
                if (this.historyDays <= 0)
                {
                    if (this.cleanupCachedDataEnabled)
                    {
                        return Math.Max(0, this.cleanupEndHour - this.cleanupStartHour + 1);
                    }

                    return GetAvailableTailHours();
                }

                return Math.Min(this.historyDays, GetAvailableTailHours());
            }
        }

        public int MaxCacheHours
        {
            get
            {
                return this.maxCacheHours;
            }
        }

        /// <summary>
        /// The start of the first hour in the query window, converted to local time. It is null
        /// when there is no window.
        /// </summary>
        public DateTime? QueryWindowStartTime
        {
            get
            {
                var window = GetQueryWindowRange();
                if (window == null)
                {
                    return null;
                }

                return HourIdToUtc(window.Item1).ToLocalTime();
            }
        }

        public DateTime? QueryWindowEndTime
        {
            get
            {
                var window = GetQueryWindowRange();
                if (window == null)
                {
                    return null;
                }

                // The end is the last second of the window's final hour, taken as the start of the
                // following hour minus one second, so a window ending on the 14:00 hour ends at
                // 14:59:59.
                return HourIdToUtc(window.Item2 + 1L).AddSeconds(-1).ToLocalTime();
            }
        }

        public int ServerIndex
        {
            get
            {
                // Only two results are possible here: the second-game index for PoeGame.Poe2, and
                // the first-game index for every other game.
                return this.game == PoeGame.Poe2 ? PoeEconomyApi.Poe2ServerIndex : PoeEconomyApi.Poe1ServerIndex;
            }
        }

        public bool IsTaiwan
        {
            get
            {
                return this.ServerIndex == PoeEconomyApi.Poe1TaiwanServerIndex;
            }
        }

        public bool IsInternational
        {
            get
            {
                return this.ServerIndex == PoeEconomyApi.Poe1ServerIndex;
            }
        }

        public PoeGame Game
        {
            get
            {
                return this.game;
            }
        }

        public string League
        {
            get
            {
                return this.league;
            }
        }

        public PoeBaseCurrency BaseCurrency
        {
            get
            {
                return this.baseCurrency;
            }
        }

        public string BaseCurrencyId
        {
            get
            {
                return this.baseCurrency.Id;
            }
        }

        public string BaseCurrencyName
        {
            get
            {
                return this.baseCurrency.Name;
            }
        }

        public string BaseCurrencyShortName
        {
            get
            {
                return PoeGameCatalog.GetBaseCurrencyShortName(this.game);
            }
        }

        public string StateFilePath
        {
            get
            {
                return this.stateFilePath;
            }
        }

        public DateTime? LastUpdateUtc
        {
            get
            {
                return this.lastUpdateUtc;
            }
        }

        public DateTime? LastUpdateTime
        {
            get
            {
                return this.lastUpdateUtc.HasValue ? this.lastUpdateUtc.Value.ToLocalTime() : (DateTime?)null;
            }
        }

        /// <summary>
        /// Measured from the last update that fetched hours, not from the last attempt. It is null
        /// until such an update has happened.
        /// </summary>
        public TimeSpan? CacheAge
        {
            get
            {
                return this.lastUpdateUtc.HasValue ? (TimeSpan?)(DateTime.UtcNow - this.lastUpdateUtc.Value) : null;
            }
        }

        public DateTime? WindowStartUtc
        {
            get
            {
                var window = GetQueryWindowRange();
                // The same range as QueryWindowStartTime, but kept in UTC.
                return window == null ? (DateTime?)null : HourIdToUtc(window.Item1);
            }
        }

        public DateTime? WindowEndUtc
        {
            get
            {
                var window = GetQueryWindowRange();
                return window == null ? (DateTime?)null : HourIdToUtc(window.Item2 + 1L).AddSeconds(-1);
            }
        }

        public DateTime? WindowStartTime
        {
            get
            {
                return this.WindowStartUtc.HasValue ? (DateTime?)this.WindowStartUtc.Value.ToLocalTime() : null;
            }
        }

        public DateTime? WindowEndTime
        {
            get
            {
                return this.WindowEndUtc.HasValue ? (DateTime?)this.WindowEndUtc.Value.ToLocalTime() : null;
            }
        }

        /// <summary>
        /// Uses a 24-hour maximum window and no backfill.
        /// </summary>
        public Task<RollingUpdateResult> UpdateRollingWindowAsync()
        {
            return UpdateRollingWindowAsync(24, false);
        }

        public Task<RollingUpdateResult> UpdateRollingWindowAsync(int maxWindowHours)
        {
            return UpdateRollingWindowAsync(maxWindowHours, false);
        }

        /// <summary>
        /// Returns a zero-hour result without fetching when nothing new is wanted. Otherwise it
        /// fetches either the hours after the newest cached hour, or a bootstrap range when the
        /// cache has no usable data. An exception from any fetch propagates to the caller. Hours
        /// already upserted before that exception stay in memory, but they are not saved and do not
        /// set lastUpdateUtc.
        /// </summary>
        public async Task<RollingUpdateResult> UpdateRollingWindowAsync(int maxWindowHours, bool backfill)
        {
            const int rollingUpdateOffset = 24;
            // Hours are only fetched up to one day behind the current exchange hour. If the
            // current hour id is 1000, the newest hour requested is 976.
            var latestForHour = GetExchangeHourStart(DateTime.UtcNow) - rollingUpdateOffset;

            // The target hour is fixed before waiting, so time spent queued behind another update
            // does not move it.
            await updateSemaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                int desiredNewHours = GetRollingNewHours(maxWindowHours);
                // Backfill ignores this early exit, so a forced refresh still goes on to pick a
                // range.
                if (desiredNewHours <= 0 && !backfill)
                {
                    return BuildRollingResult(0);
                }

                if (!IsInitialized)
                {
                    ResetState();
                }

                long bootstrapNewestHour = GetLatestCompleteCachedHour();
                // With a newest complete hour of 500 and a maxWindowHours of 24, the bootstrap
                // range starts at 500 - 24 - 2 = 474. A window of zero or less is treated as 1.
                long bootstrapOldestHour = bootstrapNewestHour - Math.Max(maxWindowHours, 1) - 2L;
                long firstHour = this.IsInitialized ? GetLatestCachedHour() + 1L : bootstrapOldestHour;
                // When bootstrapping, the range ends desiredNewHours + 2 hours before
                // latestForHour, but never earlier than the bootstrap start. With latestForHour
                // 976 and 24 wanted hours, that is 950.
                long lastHour = this.IsInitialized ? latestForHour : Math.Max(bootstrapOldestHour, latestForHour - desiredNewHours - 2L);
                // An empty range, such as a cache that is already current, returns zero hours
                // unless backfill was requested.
                if (firstHour > lastHour && !backfill)
                {
                    return BuildRollingResult(0);
                }

                // Without backfill, a long gap since the newest cached hour is cut down to the
                // bootstrap range. Backfill keeps the full gap.
                if (firstHour < bootstrapOldestHour && !backfill)
                {
                    firstHour = bootstrapOldestHour;
                }

                // A negative first hour is never fetched, and in that case zero hours count as
                // updated.
                int updatedHours = firstHour >= 0
                    ? await FetchAndCacheHourRangeAsync(firstHour, lastHour).ConfigureAwait(false)
                    : 0;
                // Trimming runs even when nothing was fetched, so the cache stays within its
                // limit.
                lock (this.snapshotLock)
                {
                    TrimCacheLocked();
                }

                // The timestamp and the save happen only after a fetch that returned hours. An
                // update with nothing to do leaves both the cache age and the stored state
                // unchanged.
                if (updatedHours > 0)
                {
                    this.lastUpdateUtc = DateTime.UtcNow;
                    SaveCachedSnapshots();
                }

                return BuildRollingResult(updatedHours);
            }
            finally
            {
                // Released in finally, so a 404, a timeout or a parse error does not block every
                // later update.
                updateSemaphore.Release();
            }
        }

        public Dictionary<string, MarketPrice> GetCurrentMarketPrices(IDictionary<string, string> aliases = null)
        {
            // Falls back to the current time when no update has fetched hours yet, so every price
            // still carries a fetch time.
            var fetchedAtUtc = this.LastUpdateUtc ?? DateTime.UtcNow;
            var latestSnapshot = GetLatestSnapshotForCurrentMarketPrices(fetchedAtUtc);
            return BuildMarketPricesFromSnapshot(latestSnapshot, fetchedAtUtc, aliases);
        }

        public Task<Dictionary<string, MarketPrice>> GetCurrentMarketPricesAsync(IDictionary<string, string> aliases = null)
        {
            // Runs synchronously and wraps the result in an already completed task.
            return Task.FromResult(this.GetCurrentMarketPrices(aliases));
        }

        public List<HourlyMarketPrice> GetHistory(string marketId)
        {
            // A blank id gives an empty history rather than an error. Other ids are trimmed before
            // the lookup.
            if (string.IsNullOrWhiteSpace(marketId))
            {
                return new List<HourlyMarketPrice>();
            }

            var requestedMarketId = marketId.Trim();
            var sourceSnapshots = GetSnapshotsForQueryWindow();
            return BuildHistory(requestedMarketId, null, sourceSnapshots);
        }

        /// <summary>
        /// Adds one row per snapshot in time order, even when the value resolves to zero. Only
        /// hours with a positive value become price candidates. When no candidate has both volume
        /// and a value, a single average-price row is added at the latest snapshot's time. A
        /// non-blank itemKey is used in preference to itemName.
        /// </summary>
        private List<HourlyMarketPrice> BuildHistory(string itemKey, string itemName, List<HourlyExchangeSnapshot> sourceSnapshots)
        {
            string marketId = string.IsNullOrWhiteSpace(itemKey) ? itemName : itemKey;
            if (string.IsNullOrWhiteSpace(marketId))
            {
                return new List<HourlyMarketPrice>();
            }

            var result = new List<HourlyMarketPrice>();
            var prices = new List<PriceCandidate>();
            var sortedSnapshots = (sourceSnapshots ?? new List<HourlyExchangeSnapshot>()).OrderBy(snapshot => snapshot.Time).ToList();
            foreach (var snapshot in sortedSnapshots)
            {
                long value = ResolveExchangeValue(snapshot, baseCurrency.Id, marketId);
                long itemVolume = GetExchangeVolume(snapshot, marketId);
                decimal directRate = ResolveExchangeDirectRate(snapshot, baseCurrency.Id, marketId);
                string exchangeCurrencyId = ExchangeCurrencyById(marketId);
                string route = BuildExchangeRoute(baseCurrency.Id, marketId);

                result.Add(new HourlyMarketPrice
                {
                    RequestedMarketId = marketId,
                    Time = snapshot.Time,
                    BaseValue = value,
                    Value = value,
                    Volume = itemVolume,
                    RouteRate = null,
                    DirectRate = directRate,
                    ReferenceCurrencyId = exchangeCurrencyId,
                    Route = route
                });

                if (value > 0)
                {
                    prices.Add(new PriceCandidate
                    {
                        BaseValue = value,
                        ItemVolume = itemVolume,
                        DirectRate = directRate,
                        ExchangeCurrencyId = exchangeCurrencyId,
                        Route = route
                    });
                }
            }

            // Candidates are sorted by volume and then by value, so prices.First() below is the
            // highest-volume candidate.
            prices = prices
                .OrderByDescending(item => item.ItemVolume)
                .ThenByDescending(item => item.BaseValue)
                .ToList();

            // One traded hour with a positive value and a non-negative direct rate is enough to
            // return the per-hour rows as they are. For example, if every hour has a value but
            // zero volume, the code falls through to the average.
            if (prices.Any(item => (item.ItemVolume > 0 && item.BaseValue > 0) && item.DirectRate >= 0.000000m))
            {
                return result.OrderBy(item => item.Time).ToList();
            }

            string normalizedMarketId = NormalizeMarketId(marketId);
            decimal averagePrice;
            long fallbackVolume;
            // The average is used only when it has positive volume and there is a snapshot to date
            // it by.
            if (TryGetFallbackAveragePrice(prices, normalizedMarketId, out averagePrice, out fallbackVolume) && fallbackVolume > 0 &&
                sortedSnapshots.Count > 0)
            {
                var latestSnapshot = sortedSnapshots.Last();
                // This row shares the latest snapshot's time, and the stable OrderBy keeps it
                // after that hour's own row. The route "average-price" and a direct rate of zero
                // mark it as derived.
                result.Add(new HourlyMarketPrice
                {
                    RequestedMarketId = marketId,
                    Time = latestSnapshot.Time,
                    BaseValue = averagePrice,
                    Value = averagePrice,
                    Volume = fallbackVolume,
                    RouteRate = null,
                    DirectRate = 0.000000m,
                    ReferenceCurrencyId = NormalizeMarketId(prices.First().ExchangeCurrencyId),
                    Route = "average-price"
                });

                return result.OrderBy(item => item.Time).ToList();
            }

            return result.OrderBy(item => item.Time).ToList();
        }

        public List<HourlyMarketPrice> GetHistory(string itemKey, string itemName)
        {
            if (string.IsNullOrWhiteSpace(itemKey) && string.IsNullOrWhiteSpace(itemName))
            {
                return new List<HourlyMarketPrice>();
            }

            // A trimmed itemKey wins. Otherwise itemName is passed on, and GetHistory trims it.
            string marketId = string.IsNullOrWhiteSpace(itemKey)
                ? itemName
                : itemKey.Trim();
            return GetHistory(marketId);
        }

        public RollingUpdateResult ForceHourlyRefresh()
        {
            // Blocks the caller until the update finishes. Backfill is set, so it runs even when
            // no new hours are wanted and skips the bootstrap clamp.
            return UpdateRollingWindowAsync(24, true).GetAwaiter().GetResult();
        }

        public List<HourlyExchangeSnapshot> GetSnapshotsForQueryWindow()
        {
            var queryWindowRange = GetQueryWindowRange();
            // Returns an empty list when no query window can be formed.
            return queryWindowRange == null
                ? new List<HourlyExchangeSnapshot>()
                : CollectSnapshotsInRange(queryWindowRange.Item1, queryWindowRange.Item2);
        }

        public List<HourlyExchangeSnapshot> GetCachedExchangeDataForCachedExchangeHours()
        {
            var latestHour = GetLatestCachedHour();
            // Covers only the newest cached hour. A negative latest hour means the cache is empty,
            // and an empty list is returned.
            return latestHour < 0 ? new List<HourlyExchangeSnapshot>() : CollectCachedExchangeDataInRange(latestHour, latestHour);
        }

        /// <summary>
        /// Fetches hours one at a time, oldest first, and upserts each one as soon as it arrives. A
        /// failure partway therefore leaves the earlier hours cached. On success the count is
        /// lastHour - firstHour + 1.
        /// </summary>
        private async Task<int> FetchAndCacheHourRangeAsync(long firstHour, long lastHour)
        {
            int updatedCount = 0;
            for (long currentHour = firstHour; currentHour <= lastHour; currentHour++)
            {
                var result = await FetchSnapshotAsync(currentHour).ConfigureAwait(false);
                lock (this.snapshotLock)
                {
                    UpsertSnapshot(result);
                    this.lastSuccessfulHourTimestampUtc = DateTime.UtcNow;
                }
                updatedCount++;
            }

            return updatedCount;
        }

        private async Task<HourlyExchangeSnapshot> FetchSnapshotAsync(long hourId)
        {
            string url = BuildUrl(hourId);
            DebugTrace(
                "[JalbeLio][PoeEconomyClient.FetchSnapshot] "
                + "timestamp=" + DateTime.UtcNow.ToString("o") + " "
                + "action=COMICPRICE_EXCHANGE_JSON_fetch_start "
                + "hourId=" + hourId + " "
                + "eventHourStartUtc=" + HourIdToUtc(hourId).ToString("o") + " "
                + "targetWindowEndUtc=" + HourIdToUtc(hourId + 1L).ToString("o") + " "
                + "endpointUrl=" + url);

            string json = await GetResponseStringAsync(url).ConfigureAwait(false);
            var serializer = CreateSerializer();
            var response = serializer.Deserialize<ExchangeResponse>(json);
            // A body that does not deserialize into an object is treated as a failure of the whole
            // update.
            if (response == null)
            {
                throw new InvalidOperationException("PoeEconomy exchange response was not a JSON object.");
            }

            // Missing item arrays become empty lists, so the counts and builders below never see
            // null.
            List<ExchangeMarket> markets = response.items == null ? new List<ExchangeMarket>() : response.items.ToList();
            List<ExchangeMarket> marketsRel = response.items_rel == null ? new List<ExchangeMarket>() : response.items_rel.ToList();

            // A payload counts as the newer format only when both item arrays are empty and result
            // has entries. Only that format takes its snapshot time from the response itself.
            bool isNewExchangePayload =
                markets.Count == 0 &&
                marketsRel.Count == 0 &&
                response.result != null &&
                response.result.Count > 0;

            // By default the snapshot time is the start of the requested hour, and this label
            // records that source in the traces.
            string timestampSource = "hour_id_x3600";
            DateTime exchangeSnapshotTimeUtc = HourIdToUtc(hourId);

            if (isNewExchangePayload)
            {
                string newExchangeTimestampSource;
                exchangeSnapshotTimeUtc = ResolveExchangeSnapshotTimeUtc(
                    response,
                    exchangeSnapshotTimeUtc,
                    out newExchangeTimestampSource);
                timestampSource = newExchangeTimestampSource;

                DebugTrace(
                    "[JalbeLio][PoeEconomyClient.FetchSnapshot] "
                    + "timestamp=" + DateTime.UtcNow.ToString("o") + " "
                    + "action=COMICPRICE_EXCHANGE_JSON_parsed_new_exchange_payload "
                    + "hourId=" + hourId + " "
                    + "timestampSource=" + timestampSource + " "
                    + "exchangeSnapshotTimeUtc=" + exchangeSnapshotTimeUtc.ToString("o"));
            }

            DebugTrace(
                "[JalbeLio][PoeEconomyClient.FetchSnapshot] "
                + "timestamp=" + DateTime.UtcNow.ToString("o") + " "
                + "action=COMICPRICE_EXCHANGE_JSON_parsed "
                + "hourId=" + hourId + " "
                + "eventHourStartUtc=" + HourIdToUtc(hourId).ToString("o") + " "
                + "exchangeSnapshotTimeUtc=" + exchangeSnapshotTimeUtc.ToString("o") + " "
                + "timestampSource=" + timestampSource + " "
                + "itemsCount=" + markets.Count + " "
                + "items_relCount=" + marketsRel.Count);

            var snapshot = new HourlyExchangeSnapshot
            {
                Id = response.id ?? string.Empty,
                HourId = hourId,
                Time = exchangeSnapshotTimeUtc,
                Items = markets,
                ItemsRel = marketsRel
            };

            // Volumes, core prices and rates are all derived from the same two market lists, and
            // the core prices and rates also read the raw response.
            snapshot.Volumes = BuildVolumes(markets, marketsRel);
            snapshot.Core = BuildCorePrices(response, markets, marketsRel);
            snapshot.Rates = BuildRates(response, markets, marketsRel);

            DebugTrace(
                "[JalbeLio][PoeEconomyClient.FetchSnapshot] "
                + "timestamp=" + DateTime.UtcNow.ToString("o") + " "
                + "action=COMICPRICE_EXCHANGE_JSON_snapshot_built "
                + "hourId=" + hourId + " "
                + "eventHourStartUtc=" + HourIdToUtc(hourId).ToString("o") + " "
                + "exchangeSnapshotTimeUtc=" + exchangeSnapshotTimeUtc.ToString("o") + " "
                + "timestampSource=" + timestampSource + " "
                + "marketsVolumesCount=" + snapshot.Volumes.Count);

            return snapshot;
        }

        private async Task<string> GetResponseStringAsync(string url)
        {
            // Makes at most two attempts. A 404 or another non-success status is not caught by
            // either handler, so it fails at once without a retry.
            for (int attempt = 1; attempt <= 2; attempt++)
            {
                try
                {
                    using (HttpResponseMessage response = await SharedHttpClient.GetAsync(
                        url,
                        HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                    {
                        if (response.StatusCode == HttpStatusCode.NotFound)
                        {
                            throw new LeagueDataNotFoundException("PoeEconomy returned 404 for data URL: " + url);
                        }

                        if (!response.IsSuccessStatusCode)
                        {
                            throw new InvalidOperationException("PoeEconomy returned HTTP " + ((int)response.StatusCode) + " for data URL: " + url);
                        }

                        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
                catch (TaskCanceledException)
                {
                    if (attempt >= 2)
                    {
                        throw new TimeoutException("PoeEconomy query timed out after 8 seconds: " + url);
                    }
                }
                catch (HttpRequestException ex) when (attempt < 2)
                {
                    DebugTrace("[JalbeLio][PoeEconomyClient.GetResponseString] timestamp=" + DateTime.UtcNow.ToString("o") + " action=COMICPRICE_EXCHANGE_JSON_retry_after_transient_transport_error url=" + url + " error=" + ex.GetType().Name + " " + ex.Message);
                    await Task.Delay(250).ConfigureAwait(false);
                }
            }

            throw new InvalidOperationException("PoeEconomy request failed unexpectedly: " + url);
        }

        private string BuildUrl(long hourId)
        {
            // The address comes from PoeEconomyApi for this game, league and hour, and is then
            // rewritten into its API form.
            var browserUrl = PoeEconomyApi.GetEconomyUrl(this.game, this.league, hourId);
            return NormalizePoeEconomyApiUrl(browserUrl);
        }

        /// <summary>
        /// Gives a 404 its own type, separate from other HTTP failures, so it can be told apart
        /// from them.
        /// </summary>
        private sealed class LeagueDataNotFoundException : Exception
        {
            public LeagueDataNotFoundException(string message)
                : base(message)
            {
            }
        }

        private sealed class PairAggregate
        {
            public string MarketId { get; set; }
            public string Item1 { get; set; }
            public string Item2 { get; set; }
            public long Volume1 { get; set; }
            public long Volume2 { get; set; }
            public int HoursWithTrades { get; set; }
        }

        /// <summary>
        /// Holds one positive-valued hour of an item, together with its volume and route, for
        /// ranking and for the average fallback.
        /// </summary>
        private sealed class PriceCandidate
        {
            public decimal BaseValue { get; set; }
            public decimal DirectRate { get; set; }
            public long ItemVolume { get; set; }
            public string ExchangeCurrencyId { get; set; }
            public string Route { get; set; }
        }

        private sealed class ExchangeHourNotReadyException : Exception
        {
            public ExchangeHourNotReadyException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// True when either side of the market is the base currency, compared case-insensitively.
        /// The camelCase field is read first, and the snake_case field is used when it is null.
        /// </summary>
        private bool IsExchangeCurrency(ExchangeMarket market)
        {
            if (market == null)
            {
                return false;
            }

            string primaryId = market.primaryId ?? market.primary_id;
            string secondaryId = market.secondaryId ?? market.secondary_id;
            return string.Equals(primaryId, baseCurrency.Id, StringComparison.OrdinalIgnoreCase)
                || string.Equals(secondaryId, baseCurrency.Id, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Trims the value and turns a blank into null. For games where IsTencent() is true, three
        /// ids are remapped case-insensitively: one to the base currency id and two to fixed ids.
        /// Every other value passes through trimmed.
        /// </summary>
        private string NormalizeMarketId(string value)
        {
            string normalized = string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            if (!game.IsTencent())
            {
                return normalized;
            }

            switch ((normalized ?? string.Empty).ToLowerInvariant())
            {
                case "himq":
                    return baseCurrency.Id;
                case "him3":
                    return "chaos";
                case "himir":
                    return "ir";
                default:
                    return normalized;
            }
        }

        /// <summary>
        /// Builds one price per name group from BuildAveragePriceGroups. A name is skipped when no
        /// average can be taken or its volume is zero. The result is keyed case-insensitively by
        /// the requested name, while RequestedMarketId holds the alias target.
        /// </summary>
        private Dictionary<string, MarketPrice> BuildMarketPricesFromSnapshot(
            HourlyExchangeSnapshot snapshot,
            DateTime fetchedAtUtc,
            IDictionary<string, string> aliases)
        {
            var result = new Dictionary<string, MarketPrice>(StringComparer.OrdinalIgnoreCase);
            if (snapshot == null)
            {
                return result;
            }

            var priceGroups = BuildAveragePriceGroups(snapshot);
            foreach (var pair in priceGroups)
            {
                string requestedName = pair.Key;

                string aliasMarketId;
                string marketId = requestedName;
                // An alias is used only when it maps to a non-blank id. Otherwise the group name
                // itself is looked up.
                if (aliases != null && aliases.TryGetValue(requestedName, out aliasMarketId) && !string.IsNullOrWhiteSpace(aliasMarketId))
                {
                    marketId = aliasMarketId;
                }

                decimal price;
                long resolvedVolume;
                if (!TryGetFallbackAveragePrice(
                        pair.Value.ToList(),
                        NormalizeMarketId(marketId),
                        out price,
                        out resolvedVolume) || resolvedVolume <= 0)
                {
                    continue;
                }

                result[requestedName] = new MarketPrice
                {
                    RequestedMarketId = marketId,
                    ChaosValue = price,
                    DivineValue = 0,
                    Volume = resolvedVolume,
                    Sparkline = new double[0],
                    FetchedAtUtc = fetchedAtUtc
                };
            }

            return result;
        }
    }
}

/*
 * Filters trade search configs and opens one live watcher per valid search, all concurrently, then
 * relays each watcher's messages, errors and listings through the manager's events. Watchers are
 * kept in a shared list guarded by a lock. stopMonitoring snapshots and empties that list, then
 * stops and disposes every watcher in parallel. The listener bullet event reports true once a
 * connection succeeds and false on a connection error, a disconnect or a stop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace JalbeLio
{
    /// <summary>
    /// Central manager that subscribes to PoE trade search results via a live
    /// WebSocket per search and forwards each incoming listing to the notification pipeline.
    /// </summary>
    public class PoeTradeMonitorManager : IDisposable
    {
        public string PoeSessionId { get; set; }
        public string CfClearance { get; set; }
        public string PoeToken { get; set; }

        public event Action<string, string> OnLogLine;          // fn: (levelTag, text)
        public event Action<string, bool> OnUpdateListenerBullet;
        public event Action<PoeTradeListing> OnNewListing;       // every listing delivered while listening
        public event Action<string, Exception> OnListenerError;

        // Browser session (cookies) used for every request to the trade server.
        public CookieContainer cookieContainer { get; set; }

        /// <summary>
        /// Holds watchers that are connecting or connected; entries are added in connectOneAsync
        /// and removed on connect failure or by stopMonitoring, both under _stateLock because these
        /// run concurrently.
        /// </summary>
        private readonly List<PoeTradeLiveWatcher> _watchers = new List<PoeTradeLiveWatcher>();
        private readonly object _stateLock = new object();
        // Search ids we've ever subscribed to in this process.
        private readonly HashSet<string> _subscribedQueryIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Serializes writes to the subscribed-id set from listing handlers of different watchers.
        /// </summary>
        private readonly object _subscribedLock = new object();
        private Main mainForm;

        public PoeTradeMonitorManager(Main mainForm)
        {
            this.mainForm = mainForm;
            cookieContainer = new CookieContainer();
        }

        /// <summary>
        /// Opens a live WebSocket per valid search config.
        /// </summary>
        public async Task startMonitoring(IEnumerable<TradeSearchConfig> configs)
        {
            var list = new List<TradeSearchConfig>();
            foreach (var c in configs)
            {
                // Null configs, configs with a query id rejected by the validator, and configs
                // with an empty league are skipped silently; if none remain, WhenAll completes at
                // once.
                if (c != null && HotKeyPage.isValidQueryId(c.QueryId) && !string.IsNullOrEmpty(c.League))
                    list.Add(c);
            }

            // connectOneAsync catches its own connect exceptions, so one failed search doesn't
            // fault this await or cancel the others.
            await Task.WhenAll(list.ConvertAll(c => connectOneAsync(c)));
        }

        private async Task connectOneAsync(TradeSearchConfig config)
        {
            OnLogLine?.Invoke("LOG", "Querying API for trade ID: " + config.QueryId);
            // Every watcher shares the manager's cookie container, so all searches use one browser
            // session.
            PoeTradeLiveWatcher watcher = new PoeTradeLiveWatcher(cookieContainer, config.League, config.QueryId);
            watcher.OnMessage += msg => OnLogLine?.Invoke("RCV", msg);
            watcher.OnError += ex =>
            {
                OnListenerError?.Invoke(config.QueryId, ex);
                OnUpdateListenerBullet?.Invoke(config.QueryId, false);
            };
            watcher.OnListing += item =>
            {
                lock (_subscribedLock)
                {
                    // Called on every listing, but the case-insensitive set keeps each query id
                    // once.
                    _subscribedQueryIds.Add(config.QueryId);
                }

                OnNewListing?.Invoke(item);
            };

            // Registered before connecting, so a stopMonitoring call made while the connection is
            // pending still includes this watcher.
            lock (_stateLock) { _watchers.Add(watcher); }
            try
            {
                await watcher.ConnectAsync();
                OnUpdateListenerBullet?.Invoke(config.QueryId, true);
                OnLogLine?.Invoke("LOG", "Listening to trade ID: " + config.QueryId);
                OnLogLine?.Invoke("LOG", "Connected to " + TradeStatsApi.listingsUrlFor(config.League, config.QueryId));
                // Assigned only after a successful connect; stopMonitoring clears it before
                // closing.
                watcher.OnDisconnected = () => OnUpdateListenerBullet?.Invoke(config.QueryId, false);
            }
            catch (Exception ex)
            {
                OnListenerError?.Invoke(config.QueryId, ex);
                OnUpdateListenerBullet?.Invoke(config.QueryId, false);
                // The failed watcher leaves the list before disposal, so a later stop won't touch
                // it.
                lock (_stateLock) { _watchers.Remove(watcher); }
                watcher.Dispose();
            }
        }

        /// <summary>
        /// Closes every active watcher.
        /// </summary>
        public async Task stopMonitoring()
        {
            List<PoeTradeLiveWatcher> watchers;
            lock (_stateLock)
            {
                // Copied and cleared under the lock, then stopped outside it, so awaiting
                // StopAsync never holds the lock and no watcher is stopped twice.
                watchers = new List<PoeTradeLiveWatcher>(_watchers);
                _watchers.Clear();
            }

            await Task.WhenAll(watchers.ConvertAll(async w =>
            {
                // Cleared first so the intentional close doesn't also raise the disconnect
                // callback alongside the explicit false below.
                w.OnDisconnected = null;
                await w.StopAsync();
                OnUpdateListenerBullet?.Invoke(w.QueryId, false);
                OnLogLine?.Invoke("LOG", "Stopped listening to trade ID: " + w.QueryId);
                w.Dispose();
            }));
        }

        public void Dispose()
        {
            // The stop task is discarded, so Dispose returns before watchers finish closing.
            _ = stopMonitoring();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;

namespace PoeEconomy
{
    public sealed class HourlyExchangeSnapshot
    {
        public long HourId { get; set; }
        public List<ExchangeMarket> Markets { get; set; }
    }

    /// <summary>
    /// Cache state for one server, game and league; Snapshots holds the hourly markets for that
    /// combination.
    /// </summary>
    internal sealed class RollingExchangeState
    {
        public int Version { get; set; }
        public int ServerIndex { get; set; }
        public PoeGame Game { get; set; }
        public string League { get; set; }
        public int InitialHours { get; set; }
        public DateTime? LastUpdateUtc { get; set; }
        public List<HourlyExchangeSnapshot> Snapshots { get; set; }
    }

    public sealed class RollingUpdateResult
    {
        public int DownloadedHours { get; set; }
        public int CachedHours { get; set; }
        public DateTime? WindowStartUtc { get; set; }
        public DateTime? WindowEndUtc { get; set; }
        public DateTime? LastUpdateUtc { get; set; }
        public bool Refreshed { get; set; }
        public int PriceCount { get; set; }
        /// <summary>
        /// Only CachedHours is compared with ExchangeMerchantClient.RollingExchangeHours for a full
        /// window; DownloadedHours does not count.
        /// </summary>
        public bool IsFull24Hours { get { return CachedHours >= ExchangeMerchantClient.RollingExchangeHours; } }
    }
}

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

        public string Id { get; set; }

        /// <summary>
        /// The snapshot's time: the hour's start (hour id times 3600 seconds) unless the reply
        /// gives its own.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// The markets of the hour, as the reply's "items"; ItemsRel are its "items_rel".
        /// </summary>
        public List<ExchangeMarket> Items { get => Markets; set => Markets = value; }
        public List<ExchangeMarket> ItemsRel { get; set; }

        /// <summary>
        /// Amount of each currency traded in the hour, by currency id.
        /// </summary>
        public Dictionary<string, long> Volumes { get; set; }

        /// <summary>
        /// Value of each currency in the base currency, from the markets paired with the base.
        /// </summary>
        public Dictionary<string, decimal> Core { get; set; }

        /// <summary>
        /// Rate of each market, keyed "primary|secondary": how many secondary one primary buys.
        /// </summary>
        public Dictionary<string, decimal> Rates { get; set; }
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
        public bool IsFull24Hours { get { return CachedHours >= PoeEconomyClient.RollingExchangeHours; } }
    }
}

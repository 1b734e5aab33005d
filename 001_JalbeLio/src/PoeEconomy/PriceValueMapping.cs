using System;
using System.Collections.Generic;

namespace PoeEconomy
{
    internal static class PriceValueHelper
    {
        public static decimal? NormalizeValue(decimal? value) => null;
    }

    /// <summary>
    /// The price values are nullable decimals so that "no price" stays distinct from a price of
    /// zero.
    /// </summary>
    public sealed class MarketPrice
    {
        #nullable disable

        public string ItemId { get; set; }

        public string Name { get; set; }

        public decimal? BaseValue { get; set; }

        public string BaseCurrencyId { get; set; }

        public decimal? ChaosValue { get; set; }

        public decimal? DivineValue { get; set; }

        public decimal? ExaltedValue { get; set; }

        public string ExchangeCurrencyId { get; set; }

        public long VolumeInWindow { get; set; }

        public int AggregatedHours { get; set; }

        public bool IsFull24Hours => true;

        public string PriceRoute { get; set; }

        public string Source { get; set; }

        public decimal? Change7Days { get; set; }

        public string RawValueText { get; set; }
    }

    public sealed class HourlyMarketPrice
    {
        #nullable disable

        public long HourId { get; set; }

        public DateTime HourUtc { get; }

        public DateTime HourLocalTime { get; }

        public string ItemId { get; set; }

        public string QuoteItemId { get; set; }

        public string ExchangeCurrencyId { get; set; }

        public string MarketItemId { get; set; }

        public string MarketQuoteItemId { get; set; }

        public decimal? MarketRate { get; set; }

        public decimal? Value { get; set; }

        public long VolumeInHour { get; set; }

        public string PriceRoute { get; set; }

        public string RequestedItemId { get; set; }

        public string RequestedQuoteItemId { get; set; }

        public bool IsReversed { get; set; }

        public bool HasPrice => true;
    }

    public sealed class ExchangeResponse
    {
        #nullable disable

        /// <summary>
        /// Property names stay in snake_case because Newtonsoft.Json binds them to the response's
        /// JSON keys by name; renaming one leaves it at its default after deserialization.
        /// </summary>
        public long next_change_id { get; set; }

        /// <summary>
        /// Null when the response omits this key, so check before iterating.
        /// </summary>
        public List<ExchangeMarket> markets { get; set; }
    }

    public sealed class ExchangeMarket
    {
        #nullable disable

        /// <summary>
        /// Members map straight onto the JSON keys of each market entry, so the same naming rule
        /// applies.
        /// </summary>
        public string league { get; set; }

        public string market_id { get; set; }

        public List<string> market_pair { get; set; }

        public Dictionary<string, long> volume_traded { get; set; }

        public Dictionary<string, long> lowest_stock { get; set; }

        public Dictionary<string, long> highest_stock { get; set; }

        public Dictionary<string, long> lowest_ratio { get; set; }

        public Dictionary<string, long> highest_ratio { get; set; }
    }
}

/*
 * Plain data holders for currency market prices, with one rounding helper. MarketPrice summarises
 * a rolling window, HourlyMarketPrice holds one hour, and ExchangeResponse with ExchangeMarket
 * mirrors the exchange reply with its field names kept as written. Many properties are aliases
 * that read and write another property's value, so the two names always agree. Values that are
 * derived, such as ValueChaos, HasPrice and HourTimestampMs, are computed on each read and never
 * stored.
 */
using System;
using System.Collections.Generic;

namespace PoeEconomy
{
    /// <summary>
    /// Shared rounding rule for price values, used by HourlyMarketPrice.ValueChaos.
    /// </summary>
    internal static class PriceValueHelper
    {
        /// <summary>
        /// A positive value to six decimals; anything else is no price.
        /// </summary>
        public static decimal? NormalizeValue(decimal? value) => value > 0 ? decimal.Round(value.Value, 6) : (decimal?)null;
    }

    /// <summary>
    /// Price summary over the rolling exchange window; RequestedMarketId and Volume are alias names
    /// for ItemId and VolumeInWindow.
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

        /// <summary>
        /// True once the aggregated hours reach the client's RollingExchangeHours, which is defined
        /// elsewhere.
        /// </summary>
        public bool IsFull24Hours => AggregatedHours >= PoeEconomyClient.RollingExchangeHours;

        /// <summary>
        /// Setting either RequestedMarketId or ItemId changes both, since they share one value.
        /// </summary>
        public string RequestedMarketId { get => ItemId; set => ItemId = value; }

        public long Volume { get => VolumeInWindow; set => VolumeInWindow = value; }

        public double[] Sparkline { get; set; }

        public DateTime FetchedAtUtc { get; set; }

        public string PriceRoute { get; set; }

        public string Source { get; set; }

        public decimal? Change7Days { get; set; }

        public string RawValueText { get; set; }
    }

    /// <summary>
    /// One hour of market data for an item; Route, DirectRate, ReferenceCurrencyId,
    /// RequestedMarketId and Volume forward to other properties.
    /// </summary>
    public sealed class HourlyMarketPrice
    {
        #nullable disable

        public long HourId { get; set; }

        /// <summary>
        /// Returns Time as stored, with no conversion.
        /// </summary>
        public DateTime HourUtc => Time;

        /// <summary>
        /// ToLocalTime treats a Time whose Kind is Unspecified as UTC.
        /// </summary>
        public DateTime HourLocalTime => Time.ToLocalTime();

        public DateTime Time { get; set; }

        /// <summary>
        /// The hour as Unix milliseconds; null when no time is set.
        /// </summary>
        public long? HourTimestampMs => Time == default(DateTime) ? (long?)null : (long)(Time - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

        public decimal? BaseValue { get; set; }

        /// <summary>
        /// A zero, negative or missing Value comes back as null, in step with HasPrice being false.
        /// </summary>
        public decimal? ValueChaos => PriceValueHelper.NormalizeValue(Value);

        public long Volume { get => VolumeInHour; set => VolumeInHour = value; }

        public decimal? RouteRate { get; set; }

        public decimal? DirectRate { get => MarketRate; set => MarketRate = value; }

        public string ReferenceCurrencyId { get => ExchangeCurrencyId; set => ExchangeCurrencyId = value; }

        public string Route { get => PriceRoute; set => PriceRoute = value; }

        public string RequestedMarketId { get => RequestedItemId; set => RequestedItemId = value; }

        /// <summary>
        /// The hour's market rates of this currency against the base (its data points), their
        /// lowest and highest, and the amounts traded of each side.
        /// </summary>
        public List<decimal> SparkLineMetadata { get; set; }

        public decimal? MinValue { get; set; }

        public decimal? MaxValue { get; set; }

        public decimal? VolumePrimaryValue { get; set; }

        public decimal? VolumeSecondaryValue { get; set; }

        public decimal? MinVolumeValue { get; set; }

        public decimal? MaxVolumeValue { get; set; }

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

        /// <summary>
        /// False when Value is null, because the lifted comparison is then false.
        /// </summary>
        public bool HasPrice => Value > 0;
    }

    /// <summary>
    /// Reply shape; markets may arrive in markets, items, items_rel or result, and nothing here
    /// merges them.
    /// </summary>
    public sealed class ExchangeResponse
    {
        #nullable disable

        public long next_change_id { get; set; }

        public List<ExchangeMarket> markets { get; set; }

        public string id { get; set; }

        public List<ExchangeMarket> items { get; set; }

        public List<ExchangeMarket> items_rel { get; set; }

        /// <summary>
        /// The newer shape of the reply carries its markets here instead of in items.
        /// </summary>
        public List<ExchangeMarket> result { get; set; }
    }

    /// <summary>
    /// One traded pair, with amounts and ratios held in string-keyed maps.
    /// </summary>
    public sealed class ExchangeMarket
    {
        #nullable disable

        public string league { get; set; }

        public string market_id { get; set; }

        public List<string> market_pair { get; set; }

        public Dictionary<string, long> volume_traded { get; set; }

        public Dictionary<string, long> lowest_stock { get; set; }

        public Dictionary<string, long> highest_stock { get; set; }

        public Dictionary<string, long> lowest_ratio { get; set; }

        public Dictionary<string, long> highest_ratio { get; set; }

        /// <summary>
        /// Both camel and snake spellings of each id are kept; whichever one the reply fills is
        /// set, and nothing here reconciles them.
        /// </summary>
        public string primaryId { get; set; }

        public string primary_id { get; set; }

        public string secondaryId { get; set; }

        public string secondary_id { get; set; }
    }
}

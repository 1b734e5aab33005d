using Newtonsoft.Json.Linq;

namespace JalbeLio
{
    /// <summary>
    /// One listing of a live search, as the trade site's fetch call returns it.
    /// </summary>
    public class PoeTradeListing
    {
        public string Id { get; set; }
        public string QueryId { get; set; }
        public string League { get; set; }
        public string AccountName { get; set; }
        public string CharacterName { get; set; }
        public string ItemName { get; set; }
        public decimal? PriceAmount { get; set; }
        public string PriceCurrency { get; set; }
        public string Whisper { get; set; }

        /// <summary>
        /// Set by a price handler to keep the listing from chat and the browser.
        /// </summary>
        public bool Ignored { get; set; }

        /// <summary>
        /// The page of the search the listing belongs to.
        /// </summary>
        public string Url => TradeStatsApi.listingsUrlFor(League, QueryId);

        public static PoeTradeListing FromJson(JToken result, string league, string queryId)
        {
            JToken listing = result["listing"];
            JToken item = result["item"];
            return new PoeTradeListing
            {
                Id = result["id"]?.ToObject<string>(),
                QueryId = queryId,
                League = league,
                AccountName = listing?["account"]?["name"]?.ToObject<string>(),
                CharacterName = listing?["account"]?["lastCharacterName"]?.ToObject<string>(),
                ItemName = ((item?["name"]?.ToObject<string>() ?? "") + " " + (item?["typeLine"]?.ToObject<string>() ?? "")).Trim(),
                PriceAmount = listing?["price"]?["amount"]?.ToObject<decimal?>(),
                PriceCurrency = listing?["price"]?["currency"]?.ToObject<string>(),
                Whisper = listing?["whisper"]?.ToObject<string>(),
            };
        }
    }
}

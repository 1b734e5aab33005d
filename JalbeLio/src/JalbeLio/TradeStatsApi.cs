using System;

namespace JalbeLio
{
    /// <summary>
    /// Addresses of the trade site's search pages and calls.
    /// </summary>
    public static class TradeStatsApi
    {
        /// <summary>
        /// The search page that lists a search's listings, e.g.
        /// https://www.pathofexile.com/trade/search/Standard/Ab3dE7fG.
        /// </summary>
        public static string listingsUrlFor(string league, string queryId)
        {
            return SiteAddresses.Resolve("https://www.pathofexile.com/trade/search/" + Uri.EscapeDataString(league) + "/" + queryId);
        }

        /// <summary>
        /// The live search WebSocket that announces a search's new listing ids.
        /// </summary>
        public static string liveUrlFor(string league, string queryId)
        {
            string url = SiteAddresses.Resolve("https://www.pathofexile.com/api/trade/live/" + Uri.EscapeDataString(league) + "/" + queryId);
            return url.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? "wss" + url.Substring(5) : "ws" + url.Substring(4);
        }

        /// <summary>
        /// The fetch call for up to ten listing ids of a search.
        /// </summary>
        public static string fetchUrlFor(string ids, string queryId)
        {
            return SiteAddresses.Resolve("https://www.pathofexile.com/api/trade/fetch/" + ids + "?query=" + queryId);
        }
    }
}

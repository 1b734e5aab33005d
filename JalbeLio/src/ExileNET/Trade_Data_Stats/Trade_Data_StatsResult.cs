/*
 * Reads the "label" string of a JSON object and turns each element of its "entries" array into a
 * trade_data_statsResultEntries. The empty constructor leaves the entry list null.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
namespace ExileNET.Trade_Data_Stats
{
    public class Trade_Data_StatsResult
    {
        public Trade_Data_StatsResult(JObject jsonResult)
        {
            Label = (string)jsonResult["label"];
            // Every element is cast to a JSON object. A missing "entries" key makes this query
            // throw, and an empty array gives an empty list.
            ResultEntries = (from u in jsonResult["entries"] select new trade_data_statsResultEntries((JObject)u)).ToList();
        }

        /// <summary>
        /// One stat entry, filled through id, text and type.
        /// </summary>
        public Trade_Data_StatsResult()
        {
        }

        public string id { get; internal set; }

        public string text { get; internal set; }

        public string type { get; internal set; }

        public string Label { get; internal set; }

        public List<trade_data_statsResultEntries> ResultEntries { get; internal set; }
    }
}

/*
 * Copies the "id", "text" and "type" strings of one element of the "entries" array. A missing key
 * leaves its property null.
 */
using Newtonsoft.Json.Linq;
namespace ExileNET.Trade_Data_Stats
{
    public class trade_data_statsResultEntries
    {
        public trade_data_statsResultEntries(JObject jsonResult)
        {
            ID = (string)jsonResult["id"];
            Text = (string)jsonResult["text"];
            Type = (string)jsonResult["type"];
        }

        public string ID { get; internal set; }

        public string Text { get; internal set; }

        public string Type { get; internal set; }
    }
}

using Newtonsoft.Json.Linq;

namespace ExileNET.Utilities.Parsers
{
    public static class JsonParser
    {
        /// <summary>
        /// Parses a reply that must be a JSON object; anything else throws JsonReaderException.
        /// </summary>
        public static JObject Parse(string json)
        {
            return JObject.Parse(json);
        }
    }
}

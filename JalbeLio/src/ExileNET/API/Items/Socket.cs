/*
 * Builds a socket from a JSON object, turning the one-letter "attr" and "sColour" codes into
 * Attribute and SocketColour values through two private lookup tables. Missing keys and unknown
 * codes both fall back to the enum's zero value.
 */
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Items
{
    public class Socket
    {
        public int Group { get; internal set; }
        public Attribute Attribute { get; internal set; }
        public SocketColour Colour { get; internal set; }

        public Socket(JObject obj)
        {
            // Group defaults to 0 when absent; for example {"group":1,"attr":"D","sColour":"G"}
            // yields Group 1, Attribute.Dex and SocketColour.Green.
            Group = obj["group"] != null ? (int)obj["group"] : 0;
                Attribute = obj["attr"] != null ? GetStat((string)obj["attr"]) : 0;
            Colour = obj["sColour"] != null ? GetColour((string)obj["sColour"]) : 0;
        }

        private static Attribute GetStat(string key)
        {
            switch (key)
            {
                case "S":
                    return Attribute.Str;
                case "D":
                    return Attribute.Dex;
                case "I":
                    return Attribute.Int;
                // "G" means Gen here but Green in GetColour, because the two tables are looked up
                // separately.
                case "G":
                    return Attribute.Gen;
                default:
                    return 0;
            }
        }

        private static SocketColour GetColour(string key)
        {
            switch (key)
            {
                case "R":
                    return SocketColour.Red;
                case "G":
                    return SocketColour.Green;
                case "B":
                    return SocketColour.Blue;
                case "W":
                    return SocketColour.White;
                default:
                    return 0;
            }
        }
    }
}

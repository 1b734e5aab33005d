/*
 * Holds the linked Twitch account name, read from the nested object's "name" key.
 */
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Accounts
{
    public class Twitch
    {
        public string AccountName { get; internal set; }

        public Twitch(JObject obj)
        {
            AccountName = (string)obj["name"];
        }
    }
}

/*
 * Builds an account from a JSON object, copying its name and platform and building Challenge and
 * Twitch sub-objects from nested objects.
 */
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Accounts
{
    public class Account
    {
        /// <summary>
        /// The name of the account
        /// </summary>
        public string Name { get; internal set; }
        public string Platform { get; internal set; }
        public Challenge Challenges { get; internal set; }
        public Twitch Twitch { get; internal set; }

        public Account(JObject obj)
        {
            // Challenges and Twitch are null when their key is absent, so callers must check them
            // before use.
            Challenges = obj["challenges"] != null ? new Challenge((JObject)obj["challenges"]) : null;
            Name = (string)obj["name"];
            Platform = (string)obj["platform"];
            Twitch = obj["twitch"] != null ? new Twitch((JObject)obj["twitch"]) : null;
        }
    }
}

/*
 * Wraps a JSON object whose "total" key gives the account's challenge count as an integer.
 */
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Accounts
{
    public class Challenge
    {
        public int Total { get; internal set; }

        public Challenge(JObject obj)
        {
            Total = (int)obj["total"];
        }
    }
}

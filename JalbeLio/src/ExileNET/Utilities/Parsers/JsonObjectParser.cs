using System;
using ExileNET.API.PublicStashTabs;
using Newtonsoft.Json.Linq;

namespace ExileNET.Utilities.Parsers
{
    public static class JsonObjectParser
    {
        /// <summary>
        /// One public stash tab of the feed: its fields here, its items by the StashTab
        /// constructor. An unknown stash type gives StashType.Unknown.
        /// </summary>
        public static StashTab PublicStashParser(JToken token)
        {
            StashType stashType;
            return new StashTab((JObject)token)
            {
                Id = token["id"]?.ToObject<string>(),
                Public = token["public"]?.ToObject<bool>() ?? false,
                AccountName = token["accountName"]?.ToObject<string>(),
                LastCharacterName = token["lastCharacterName"]?.ToObject<string>(),
                StashName = token["stash"]?.ToObject<string>(),
                StashType = Enum.TryParse(token["stashType"]?.ToObject<string>(), out stashType) ? stashType : StashType.Unknown,
                League = token["league"]?.ToObject<string>(),
            };
        }
    }
}

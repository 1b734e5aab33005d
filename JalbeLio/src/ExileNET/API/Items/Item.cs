using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Items
{
    /// <summary>
    /// One item of a public stash tab, with its sockets and requirements.
    /// </summary>
    public class Item
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
        public string TypeLine { get; internal set; }
        public int ItemLevel { get; internal set; }
        public bool Identified { get; internal set; }
        public List<Socket> Sockets { get; internal set; }
        public List<ItemRequirement> Requirements { get; internal set; }

        /// <summary>
        /// Missing keys leave the fields empty; missing lists give empty lists.
        /// </summary>
        public Item(JToken token)
        {
            Id = token["id"]?.ToObject<string>();
            Name = token["name"]?.ToObject<string>();
            TypeLine = token["typeLine"]?.ToObject<string>();
            ItemLevel = token["ilvl"]?.ToObject<int>() ?? 0;
            Identified = token["identified"]?.ToObject<bool>() ?? false;
            Sockets = token["sockets"]?.Select(s => new Socket((JObject)s)).ToList() ?? new List<Socket>();
            Requirements = token["requirements"]?.Select(r => new ItemRequirement((JObject)r)).ToList() ?? new List<ItemRequirement>();
        }
    }
}

/*
 * Builds an item requirement from a JSON object: an optional name, a list of ItemValue entries and
 * a display mode.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace ExileNET.API.Items
{
    public class ItemRequirement
    {
        public string Name { get; internal set; }
        public List<ItemValue> Values { get; internal set; }
        public int DisplayMode { get; internal set; }

        public ItemRequirement(JObject obj)
        {
            Name = obj["name"] != null ? (string)obj["name"] : null;
            var list = new List<ItemValue>();
            // Values is never null; it stays empty when "values" is absent, and each element must
            // be a JSON object for the cast.
            if (obj["values"] != null) foreach (var val in obj["values"])
                    list.Add(new ItemValue((JObject)val));
            Values = list;
            // DisplayMode keeps its default of 0 when the key is missing.
            if (obj["displayMode"] != null)
                DisplayMode = (int)obj["displayMode"];
        }
    }
}

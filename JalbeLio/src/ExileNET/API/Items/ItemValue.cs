/*
 * Holds one requirement value, read from the object's property named "0"; Value is null when that
 * key is absent.
 */
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Items
{
    public class ItemValue
    {
        public string Value { get; internal set; }

        public ItemValue(JObject obj)
        {
            Value = obj["0"] != null ? (string)obj["0"] : null;
        }
    }
}

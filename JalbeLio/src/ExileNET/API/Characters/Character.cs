/*
 * Builds a character from a JSON object, copying its class, level, id, experience and name from
 * keys of the same names.
 */
using Newtonsoft.Json.Linq;

namespace ExileNET.API.Characters
{
    public class Character
    {
        public string Name { get; internal set; }
        public int Level { get; internal set; }
        public string Class { get; internal set; }
        public string Id { get; internal set; }
        public long Experience { get; internal set; }

        public Character(JObject obj)
        {
            Class = (string)obj["class"];
            Level = (int)obj["level"];
            Id = (string)obj["id"];
            // Experience is read as a long, so totals above the int range still fit.
            Experience = (long)obj["experience"];

            Name = (string)obj["name"];
        }
    }
}

using System.Collections.Generic;

namespace ExileNET.PVP
{
    public class Season
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public List<string> Platforms { get; set; }
        public string Title { get; set; }
        public bool Pve { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Grace { get; set; }

        /// <summary>
        /// Filled only when one season is asked for by id.
        /// </summary>
        public List<string> Stats { get; set; }
    }
}

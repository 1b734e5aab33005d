using System.Collections.Generic;

namespace ExileNET.Leagues
{
    public class League
    {
        public string Id { get; set; }
        public bool RealTime { get; set; }
        public bool Event { get; set; }
        public string StartAt { get; set; }
        public string EndAt { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string DelveEvent { get; set; }
        public List<string> RuleSetIds { get; set; }
    }
}

using System.Collections.Generic;

namespace ExileNET.Leagues
{
    public class LeagueRuleSet
    {
        public string Id { get; set; }
        public bool RealTime { get; set; }
        public bool Custom { get; set; }
        public bool Modifiable { get; set; }
        public string BaseRuleSetId { get; set; }
        public List<string> RuleIds { get; set; }
    }
}

using System;
using Newtonsoft.Json;

namespace JalbeLio
{
    /// <summary>
    /// One saved trade search. The league and the query id are read from the local URL as
    /// SearchEditor stores it, e.g. https://www.pathofexile.com/trade/search/Standard/Ab3dE7fG.
    /// </summary>
    public class TradeSearchConfig
    {
        public string Name { get; set; }

        /// <summary>
        /// The league the search was saved with; null until the search is first saved.
        /// </summary>
        public string League1 { get; set; }

        public string LocalUrl { get; set; }
        public string PublicUrl { get; set; }
        public string CloneLocal { get; set; }
        public string ClonePublic { get; set; }
        public bool IncludeMemberSummary { get; set; }

        [JsonIgnore]
        public string League => SearchSegment(2);

        [JsonIgnore]
        public string QueryId => SearchSegment(1);

        /// <summary>
        /// Segments after ".../search/": 1 is the last one, 2 the one before it. A trailing
        /// "live" is not a segment of the search.
        /// </summary>
        private string SearchSegment(int fromEnd)
        {
            if (string.IsNullOrWhiteSpace(LocalUrl) || !Uri.TryCreate(LocalUrl.Trim(), UriKind.Absolute, out var uri))
                return null;
            var segments = uri.AbsolutePath.Trim('/').Split('/');
            int search = Array.IndexOf(segments, "search");
            int last = segments.Length - 1;
            if (last > search && segments[last] == "live")
                last--;
            int index = last - fromEnd + 1;
            return search >= 0 && index > search ? Uri.UnescapeDataString(segments[index]) : null;
        }

        public override string ToString()
        {
            return (Name ?? QueryId) + " (" + League + ")";
        }
    }
}

using System;
using System.Configuration;

namespace JalbeLio
{
    /// <summary>
    /// The one place the web addresses come from: each real host can be replaced by an
    /// appSettings entry of the program's configuration, so a run or a test reaches a local
    /// stand-in. The path after the host is kept.
    /// </summary>
    public static class SiteAddresses
    {
        private static readonly string[][] Hosts =
        {
            new[] { "TradeSite", "https://www.pathofexile.com" },
            new[] { "WebApi", "https://api.pathofexile.com" },
            new[] { "PriceSite", "https://www.poeprices.info" },
        };

        public static string Resolve(string url)
        {
            foreach (string[] host in Hosts)
            {
                string configured = ConfigurationManager.AppSettings[host[0]];
                if (!string.IsNullOrEmpty(configured) && url.StartsWith(host[1], StringComparison.OrdinalIgnoreCase))
                {
                    return configured.TrimEnd('/') + url.Substring(host[1].Length);
                }
            }
            return url;
        }
    }
}

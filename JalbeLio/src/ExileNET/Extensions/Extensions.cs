using System;
using System.Collections.Generic;
using System.Linq;

namespace ExileNET.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Whole seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetUnixTimeStamp(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// key=value pairs joined by '&amp;', both escaped for a form body.
        /// </summary>
        public static string ToFormURLEncoded(this IDictionary<string, string> data)
        {
            return string.Join("&", data.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value ?? "")));
        }
    }
}

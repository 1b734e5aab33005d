using System.Text.RegularExpressions;

namespace JalbeLio
{
    public class HotKeyPage
    {
        /// <summary>
        /// A trade search id is a short run of letters and digits, such as "Ab3dE7fG".
        /// </summary>
        public static bool isValidQueryId(string queryId)
        {
            return queryId != null && Regex.IsMatch(queryId, "^[A-Za-z0-9]{5,16}$");
        }
    }
}

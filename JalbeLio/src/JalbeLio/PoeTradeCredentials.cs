/*
 * Holds the session cookie values and token used for trade requests.
 */
namespace JalbeLio
{
    public class PoeTradeCredentials
    {
        public string PoeSessionId { get; set; }
        public string CfClearance { get; set; }
        public string PoeToken { get; set; }
    }
}

namespace JalbeLio
{
    /// <summary>
    /// Texts of the labels and radio buttons that UiTheme leaves in their own colours.
    /// </summary>
    internal static class Strings
    {
        public const string SeTimeDelay = "Time delay (ms)";
        public const string SeDefRadius = "Default radius";
        public const string PublishToTradeRb = "Publish to trade";
        public const string PublishToLfgRb = "Publish to LFG";
        public const string PublishToBothRb = "Publish to both";
        public const string NotifyOnTradeRb = "Notify on trade";
        public const string NotifyOnLfgRb = "Notify on LFG";
        public const string NotifyOnBothRb = "Notify on both";
    }
}

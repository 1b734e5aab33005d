namespace PoeEconomy
{
    /// <summary>
    /// The currency every price of a game is given in.
    /// </summary>
    public sealed class PoeBaseCurrency
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}

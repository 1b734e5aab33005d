namespace ExileNET.TradeLeagues
{
    public class TradeLeague
    {
        public string Id { get; set; }
        public string Realm { get; set; }
        public string Text { get; set; }
    }
}

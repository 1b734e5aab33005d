namespace JalbeLio.PoE_API
{
    /// <summary>
    /// One prophecy, keyed in AutoMaker by its id.
    /// </summary>
    public class Prophecy
    {
        public ushort Id { get; set; }

        public string Name { get; set; }
    }
}

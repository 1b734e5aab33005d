namespace ExileNET.Ladders
{
    /// <summary>
    /// A league's ladder; GetLadderAsync reads none of its entries yet.
    /// </summary>
    public class Ladder
    {
    }
}

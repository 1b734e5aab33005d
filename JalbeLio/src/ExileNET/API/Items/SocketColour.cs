namespace ExileNET.API.Items
{
    /// <summary>
    /// The colour of a socket ("sColour"); 0 stands for an unknown letter.
    /// </summary>
    public enum SocketColour
    {
        Red = 1,
        Green,
        Blue,
        White
    }
}

namespace ExileNET.API.Items
{
    /// <summary>
    /// The attribute of a socket ("attr"); 0 stands for an unknown letter.
    /// </summary>
    public enum Attribute
    {
        Str = 1,
        Dex,
        Int,
        Gen
    }
}

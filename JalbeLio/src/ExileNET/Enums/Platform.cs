namespace ExileNET.Enums
{
    /// <summary>
    /// The realm a call asks about; its name in lower case is the "realm" parameter.
    /// </summary>
    public enum Platform
    {
        Pc,
        Xbox,
        Sony
    }
}

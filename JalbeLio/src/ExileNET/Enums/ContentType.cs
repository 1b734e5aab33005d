namespace ExileNET.Enums
{
    /// <summary>
    /// Content types a request accepts in its reply.
    /// </summary>
    public enum ContentType
    {
        Json,
        FormData
    }
}

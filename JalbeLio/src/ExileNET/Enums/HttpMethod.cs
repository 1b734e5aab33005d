namespace ExileNET.Enums
{
    public enum HttpMethod
    {
        Get,
        Post
    }
}

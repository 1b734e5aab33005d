namespace ExileNET.Networking
{
    /// <summary>
    /// Statuses Query gives when no HTTP status can be had.
    /// </summary>
    public enum RequestStatusCode
    {
        ResourceTimedOut = -2
    }
}

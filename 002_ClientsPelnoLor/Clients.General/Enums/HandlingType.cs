namespace Clients.General.Enums
{
    /// <summary>
    /// How the content of a response is written to the log.
    /// </summary>
    public enum HandlingType
    {
        None,
        Raw,
        Json
    }
}

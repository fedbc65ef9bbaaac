namespace DormeTo.Coletor.Enums
{
    /// <summary>
    /// What ApiSync.IsOnline found: a network and a server that answers, no network, or no server.
    /// </summary>
    public enum EConnection
    {
        OK = 0,
        InternetOffline = 1,
        ApiOffline = 2
    }
}

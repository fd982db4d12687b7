namespace UIProtocolServer.Core.Interfaces
{
    /// <summary>
    /// A connected UI client, as the interface generator sees it.
    /// </summary>
    public interface IUIPClient
    {
        string IPAddress { get; }
    }
}

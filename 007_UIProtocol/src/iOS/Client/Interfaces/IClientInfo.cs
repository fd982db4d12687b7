namespace UIProtocol.iOS.Client.Interfaces
{
    /// <summary>
    /// What the client tells the server about its device when it connects.
    /// </summary>
    public interface IClientInfo
    {
        int ScreenWidth { get; }
        int ScreenHeight { get; }
        int ScreenDPI { get; }
        string SupportedElements { get; }
        string Id { get; }
    }
}

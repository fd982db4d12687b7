namespace UIProtocol.Client
{
    /// <summary>
    /// A built interface as the renderer sees it: its root node and where it was rendered.
    /// </summary>
    public interface IUIProtocolInterface
    {
        InterfaceNode RootNode { get; }
        object RenderArgs { get; set; }
    }
}

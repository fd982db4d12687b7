namespace UIProtocol.Client
{
    /// <summary>
    /// What the client core asks of the platform's renderer, which the caller hands in.
    /// </summary>
    public interface IUIProtocolClientRenderer
    {
        UIProtocol.IUIProtocolClientRenderer.IElementProvider ElementProvider { get; }
        void Render(IUIProtocolInterface uiprotocolInterface, object args);
        void SetWorkingOverlay(bool working);
        object RenderElementBitmap(object requestObj);
    }
}

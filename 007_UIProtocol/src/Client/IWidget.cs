namespace UIProtocol.Client
{
    /// <summary>
    /// A node that a concrete widget renders.
    /// </summary>
    public interface IWidget : InterfaceNode
    {
    }
}

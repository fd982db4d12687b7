namespace UIProtocol.IUIProtocolClientRenderer
{
    /// <summary>
    /// A named value with an optional model key, as renderers bind it.
    /// </summary>
    public interface IProperty
    {
        string Name { get; }
        string Key { get; }
        object Value { get; set; }
    }
}

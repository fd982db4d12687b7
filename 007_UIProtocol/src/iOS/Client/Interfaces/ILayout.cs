using System.Collections;

namespace UIProtocol.iOS.Client.Interfaces
{
    /// <summary>
    /// A container's layout: its class (public.grid, public.flow, ...) and properties.
    /// </summary>
    public interface ILayout
    {
        string Class { get; }
        Hashtable Properties { get; }
    }
}

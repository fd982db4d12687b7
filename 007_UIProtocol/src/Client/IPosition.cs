using System.Collections;

namespace UIProtocol.Client
{
    /// <summary>
    /// The position properties of a node (x, y, width, height, row, column, ...).
    /// </summary>
    public interface IPosition
    {
        Hashtable Properties { get; }
    }
}

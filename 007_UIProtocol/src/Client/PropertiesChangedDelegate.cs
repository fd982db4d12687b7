using System.Collections;

namespace UIProtocol.Client
{
    /// <summary>
    /// Properties that a node gained and lost, by name.
    /// </summary>
    public delegate void PropertiesChangedDelegate(Hashtable added, Hashtable removed);
}

using System.Collections.Generic;

namespace UIProtocol.Client
{
    /// <summary>
    /// A node that holds other nodes and lays them out.
    /// </summary>
    public interface IContainer : InterfaceNode
    {
        List<InterfaceNode> Nodes { get; }
        List<InterfaceNode> Elements { get; }
        UIProtocol.iOS.Client.Interfaces.ILayout Layout { get; }
    }
}

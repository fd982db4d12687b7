using System;
using System.Collections;
using System.ComponentModel;
using UIProtocol.iOS.Client.Interfaces.Concrete;

namespace UIProtocol.Client
{
    /// <summary>
    /// A node of a built interface tree: a container, an element or a widget.
    /// </summary>
    public interface InterfaceNode : IDisposable
    {
        string Class { get; }
        IPosition Position { get; set; }
        IConcreteElement ConcreteElement { get; set; }
        Hashtable Properties { get; }
        Hashtable Style { get; }
        Hashtable Behaviors { get; }
        INotifyPropertyChanged BoundModel { get; set; }
        event PropertiesChangedDelegate PropertiesChanged;
    }
}

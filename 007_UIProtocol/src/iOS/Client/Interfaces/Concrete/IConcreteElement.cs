using System;

namespace UIProtocol.iOS.Client.Interfaces.Concrete
{
    /// <summary>
    /// A platform element of the class it renders; disposing it removes what it rendered.
    /// </summary>
    public interface IConcreteElement : IDisposable
    {
        string Class { get; }
    }
}

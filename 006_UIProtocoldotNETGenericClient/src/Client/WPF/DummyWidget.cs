/*
 * Gives a concrete widget something to render outside any interface tree. It hands out the class,
 * properties, behaviours and style it was given, and keeps the concrete widget as its
 * ConcreteElement, which it disposes along with itself. Position starts null until a caller sets
 * it.
 */
using System.Collections;
using System.ComponentModel;
using UiTv.Renderer;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.iOS.Client.Interfaces.Concrete;

namespace UIProtocol.Client.WPF
{
    /// <summary>
    /// A widget that stands alone, outside any interface, so that a concrete widget can be
    /// rendered from the properties of a request (the server's size requests).
    /// </summary>
    public class DummyWidget : IWidget
    {
        private readonly string _class;
        private readonly Hashtable _properties;
        private readonly Hashtable _behaviors;
        private readonly UIPStyle _style;

        public DummyWidget(string clazz, Hashtable properties, Hashtable behaviors, IConcreteWidget concreteWidget, UIPStyle style)
        {
            _class = clazz;
            _properties = properties;
            // Null behaviours become an empty table, so callers can look up behaviours without
            // checking for null.
            _behaviors = behaviors ?? new Hashtable();
            _style = style;
            ConcreteElement = concreteWidget;
        }

        public string Class
        {
            get { return _class; }
        }

        public IPosition Position { get; set; }

        public IConcreteElement ConcreteElement { get; set; }

        public Hashtable Properties
        {
            get { return _properties; }
        }

        public Hashtable Style
        {
            // Read through the style on every access, so changes to the style's properties show up
            // here.
            get { return _style.Properties; }
        }

        public Hashtable Behaviors
        {
            get { return _behaviors; }
        }

        public INotifyPropertyChanged BoundModel { get; set; }

        public event PropertiesChangedDelegate PropertiesChanged
        {
            // Subscribing and unsubscribing do nothing, so no handler is ever called.
            add { }
            remove { }
        }

        public void Dispose()
        {
            if (ConcreteElement != null) ConcreteElement.Dispose();
        }
    }
}

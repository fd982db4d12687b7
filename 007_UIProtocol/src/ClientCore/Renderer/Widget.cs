/*
 * Wraps an Element and passes position, behaviors, properties, style and bound model straight
 * through to it, so reads and writes on the widget act on the element itself. The element's
 * PropertiesChanged event is re-raised as the widget's own event with the same added and removed
 * tables. The widget also holds a platform ConcreteElement set from outside, and Dispose acts on
 * that alone.
 */
using System;
using System.Collections;
using UIProtocol.Client;

namespace UIProtocol.ClientCore.Renderer
{
    using UIProtocol.iOS.ClientCore.Renderer;
    using UIProtocol.iOS.Client.Interfaces.Concrete;

    class Widget : IWidget
    {
        private readonly Element elementReference;

        public Widget(Element elementReference)
        {
            this.elementReference = elementReference;
            // Subscribing in the constructor means every change on the element is relayed for as
            // long as the element keeps this handler.
            this.elementReference.PropertiesChanged += ElementPropertiesChanged;
        }

        private void ElementPropertiesChanged(Hashtable addedproperties, Hashtable removedproperties)
        {
            // With no subscribers the event field is null and invoking it would throw, so the
            // relay is skipped.
            if (PropertiesChanged != null)
            {
                PropertiesChanged(addedproperties, removedproperties);
            }
        }

        public void Dispose()
        {
            // Disposes only the concrete element.
            if (ConcreteElement != null) ConcreteElement.Dispose();
        }

        public string Class
        {
            get
            {
                return elementReference.Class;
            }
        }

        public event PropertiesChangedDelegate PropertiesChanged;

        #region IWidget Members


        public IPosition Position
        {
            get { return elementReference.Position; }
            // The setter writes through, so the element and anyone else reading it see the new
            // position.
            set { elementReference.Position = value; }
        }

        /// <summary>
        /// Concrete element of widget
        /// </summary>
        public IConcreteElement ConcreteElement { get; set; }

        /// <summary>
        /// UipElement behaviors collection
        /// </summary>
        public Hashtable Behaviors
        {
            get { return elementReference.Behaviors; }
        }

        /// <summary>
        /// Properities of widget
        /// </summary>
        public Hashtable Properties
        {
            get { return elementReference.Properties; }
        }

        /// <summary>
        /// Style of widget
        /// </summary>
        public Hashtable Style
        {
            // Style goes through the element's UIPStyle, so a null UIPStyle makes this getter
            // throw.
            get { return elementReference.UIPStyle.Properties; }
        }

        public System.ComponentModel.INotifyPropertyChanged BoundModel
        {
            get
            {
                return this.elementReference.BoundModel;
            }
            set
            {
                this.elementReference.BoundModel = value;
            }
        }

        #endregion

    }
}

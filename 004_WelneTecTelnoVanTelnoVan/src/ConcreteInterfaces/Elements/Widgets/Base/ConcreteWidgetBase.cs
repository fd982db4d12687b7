/*
 * Abstract base for concrete widgets. Subclasses supply Layout, and the base writes the widget
 * into the output XML as an element with its class and position. It also records which abstract
 * element the widget stands for. NegotiateDimensionsWithClient lets a subclass ask the connected
 * client, over the event protocol, for rendering properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EventProtocolCommunicator;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Widgets.Base
{
    public abstract class ConcreteWidgetBase : IConcreteWidget
    {
        private string _class;
        private Position _position;
        private readonly List<Type> _compliesTo;
        private IAbstractElement _correspondingAbstractElement;

        public abstract Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference);

        /// <summary>
        /// Sends a "public.element.render" event naming this widget's class and the client's id to
        /// the client's IP address on port 6789, through a new EventProtocolClient each call. It
        /// returns the Properties of the event that SendEvent hands back.
        /// </summary>
        protected Hashtable NegotiateDimensionsWithClient(Context.Context context, List<Property> setProperties)
        {
            UIPEvent pEvent = new UIPEvent("public.element.render");
            pEvent.AddProperty("element.class", this.Class);
            pEvent.AddProperty("client.id", context.ClientProperties.Id);
            string ip = context.UIPClientReference.IPAddress;
            EventProtocolClient client = new EventProtocolClient(ip, 6789);
            UIPEvent returnEvent = client.SendEvent(pEvent);
            return returnEvent.Properties;


        }

        #region IConcreteElement Members

        public string Class
        {
            get { return _class; }
        }

        public Position Position { get; set; }

        public Hashtable Properties { get; private set; }

        /// <summary>
        /// Appends the widget as an element of its class with its position.
        /// </summary>
        public void AppendConcreteContent(System.Xml.XmlElement element)
        {
            System.Xml.XmlElement objectElement = element.OwnerDocument.CreateElement("element");
            objectElement.SetAttribute("class", Class);
            // Position writes its own content inside the new element, so Position must be set
            // before this is called.
            Position.AppendConcreteContent(objectElement);
            element.AppendChild(objectElement);
        }

        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType())) return true;
            return false;
        }

        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            // Only stores the link; nothing here checks it against CompliesToAbstractElement.
            _correspondingAbstractElement = abstractElement;
        }

        #endregion
    }
}

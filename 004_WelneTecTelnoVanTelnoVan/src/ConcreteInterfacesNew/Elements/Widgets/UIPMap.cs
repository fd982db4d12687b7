/*
 * Concrete map widget of class public.map for abstract display widgets, with a fixed size and a
 * source taken from the bound element. Layout gives 320 × 240, or 480 × 360 when the user id is
 * q002, placed at the available origin. AppendConcreteContent writes the position and, when
 * present, the source property. AssignAbstractElement only stores the element, and it must run
 * before writing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    /// <summary>
    /// CONCRETE CLASS
    /// </summary>
    public class UIPMap : IConcreteWidget
    {

        /// <summary>
        /// Exact runtime types this widget accepts; only the constructor adds to it.
        /// </summary>
        private readonly List<Type> _compliesTo = new List<Type>();
        private IAbstractElement _correspondingAbstractElement;
        private Position _position;
        /// <summary>
        /// Refreshed from the element's source property on every write, so later changes to the
        /// element appear in the next output.
        /// </summary>
        private Property _sourceProperty;
        private Property _fontColorProperty;
        private Property _fontFamilyProperty;
        /// <summary>
        /// Basic UIPMap
        /// </summary>
        public UIPMap()
        {
            _compliesTo.Add(typeof(DisplayAbstractWidget));
            _position = new Position();
        }

        #region IConcreteWidget Members

        public string Class
        {
            get { return "public.map"; }
        }

        public Position Position
        {
            set { _position = value; }
            get { return _position; }
        }

        /// <summary>
        /// Neither final nor containerReference is read, and the available size does not limit the
        /// result.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            
            _position.Width = 320;
            _position.Height = 240;
            
            // An exact string comparison; any other id, null included, keeps the default size.
            if (context.UserProperties.Id == "q002"  ){
                _position.Width = 480;
                _position.Height = 360;
            }


           _position.X = available.X;
           _position.Y = available.Y;
           return _position;

        }

        public Hashtable Properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes nothing when the target has no owner document; requires a bound element.
        /// </summary>
        public void AppendConcreteContent(XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                XmlElement elementNode = element.OwnerDocument.CreateElement("element");
                elementNode.SetAttribute("class", Class);

                _position.AppendConcreteContent(elementNode);

                // A null lookup result leaves the field null, and no source is written.
                _sourceProperty = (Property)_correspondingAbstractElement.Properties["source"];
                if (_sourceProperty != null) _sourceProperty.AppendConcreteContent(elementNode);
                

                element.AppendChild(elementNode);
            }
        }

        /// <summary>
        /// Compares exact runtime types, so a subclass of DisplayAbstractWidget is not accepted.
        /// </summary>
        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType()))
                return true;
            return false;
        }

        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
        }




        #endregion
    }
}

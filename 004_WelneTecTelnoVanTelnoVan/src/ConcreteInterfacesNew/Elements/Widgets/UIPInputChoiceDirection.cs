/*
 * Concrete widget of class public.input.choice.direction for abstract display widgets, sized
 * locally with no estimator call. Layout places it at the available origin and caps its size at
 * 160 × 120. AppendConcreteContent writes the position, text, option properties and optional style
 * and selected properties into an element node. AssignAbstractElement must run before writing,
 * because the text, options and selected value all come from the bound element. Unlike
 * public.input.choice, it reads options and selected from the element's Properties rather than its
 * Restrictions, and it writes no behaviors.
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
    public class UIPInputChoiceDirection : IConcreteWidget
    {

        /// <summary>
        /// Exact runtime types this widget accepts; each constructor adds to it and only
        /// CompliesToAbstractElement reads it.
        /// </summary>
        private readonly List<Type> _compliesTo = new List<Type>();
        private IAbstractElement _correspondingAbstractElement;
        private Position _position;
        private Property _fontSizeProperty;
        private Property _fontColorProperty;
        private Property _fontFamilyProperty;
        private Property _textProperty;
        private Property _selectedProperty;

      

        /// <summary>
        /// Basic UIPInputChoiceDirection
        /// </summary>
        public UIPInputChoiceDirection()
        {
            _compliesTo.Add(typeof(DisplayAbstractWidget));
            _position = new Position();
        }

        /// <summary>
        /// Advanced UIPInputChoiceDirection
        /// </summary>
        /// <param name="text"> Text to show </param>
        public UIPInputChoiceDirection(Property textProperty)
        {
            _compliesTo.Add(typeof(DisplayAbstractWidget));
            _textProperty = textProperty;
            _position = new Position();
        }

        #region IConcreteWidget Members

        public string Class
        {
            get { return "public.input.choice.direction"; }
        }

        public Position Position
        {
            set { _position = value; }
            get { return _position; }
        }

        /// <summary>
        /// Reads neither context, final nor containerReference, so the result depends only on the
        /// available area.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            _position.X = available.X;
            _position.Y = available.Y;
            // Each dimension is the smaller of the available size and its cap: an available 200 ×
            // 100 gives 160 × 100.
            if (available.Width >= 160)
            {
                _position.Width = 160;
            }
            else
            {
                _position.Width = available.Width;
            }

            if (available.Height >= 120)
            {
                _position.Height = 120;
            }
            else
            {
                _position.Height = available.Height;
            }
            return _position;
        }

        public Hashtable Properties
        {
            get;
            private set;
        }

        public void AppendConcreteContent(XmlElement element)
        {
            // Writes nothing when the target has no owner document. The bound element is read
            // below, so AssignAbstractElement must have run.
            if (element.OwnerDocument != null)
            {
                XmlElement elementNode = element.OwnerDocument.CreateElement("element");
                elementNode.SetAttribute("class", Class);

                _position.AppendConcreteContent(elementNode);
                _textProperty.AppendConcreteContent("text", elementNode);

                // Only entries whose names start with option are written, taken from the element's
                // Properties.
                foreach (Property optionProperty in _correspondingAbstractElement.Properties.Values)
                {
                    if (optionProperty.Name.StartsWith("option"))
                    {
                        optionProperty.AppendConcreteContent(elementNode);
                    }
                }

                // Each optional property is written only when it is non-null.
                if (_fontSizeProperty != null) _fontSizeProperty.AppendConcreteContent(elementNode);
                if (_fontColorProperty != null) _fontColorProperty.AppendConcreteContent(elementNode);
                if (_fontFamilyProperty != null) _fontFamilyProperty.AppendConcreteContent(elementNode);
                if (_selectedProperty != null) _selectedProperty.AppendConcreteContent(elementNode);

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

        /// <summary>
        /// Must precede AppendConcreteContent. A text passed to the constructor takes precedence
        /// over the label text.
        /// </summary>
        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;

            if (_textProperty == null)
            {
                _textProperty = _correspondingAbstractElement.Label.Text;
            }

            // When Properties has no selected entry, the field keeps its previous value, which is
            // null on a new instance.
            if (_correspondingAbstractElement.Properties.ContainsKey("selected"))
            {
                _selectedProperty = (Property)_correspondingAbstractElement.Properties["selected"];
            }
        }





        #endregion
    }
}

/*
 * Concrete widget of class public.input.choice, matched to abstract display widgets, sized and
 * then written out as XML. AssignAbstractElement must run first: it binds the abstract element,
 * takes the label text unless a text was given to the constructor, and picks up a selected
 * restriction. Layout then asks the estimator at the client's IP address for a rendered size. It
 * sends the class, client id, font size and every restriction whose name starts with option, and
 * stores the result in the shared position. AppendConcreteContent then writes that position, the
 * text, options, behaviors and optional style properties into a new element node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Net;
using System.Net.Sockets;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
    public class UIPInputChoice : IConcreteWidget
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
        /// <summary>
        /// Set from the selected restriction in AssignAbstractElement; it stays null when that
        /// restriction is absent, and then nothing is written for it.
        /// </summary>
        private Property _selectedProperty;

        /// <summary>
        /// Basic UIPInputChoice
        /// </summary>
        public UIPInputChoice()
        {
            _compliesTo.Add(typeof(DisplayAbstractWidget));
            _position = new Position();
        }

        /// <summary>
        /// Advanced UIPInputChoice
        /// </summary>
        /// <param name="text"> Text to show </param>
        public UIPInputChoice(Property textProperty)
        {
            _compliesTo.Add(typeof(DisplayAbstractWidget));
            _textProperty = textProperty;
            _position = new Position();
        }

        #region IConcreteWidget Members

        public string Class
        {
            get { return "public.input.choice"; }
        }

        public Position Position
        {
            set { _position = value; }
            get { return _position; }
        }

        /// <summary>
        /// X and Y come from the available area, but width and height come from the estimate, so
        /// the available width and height are ignored; final and containerReference are not read.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            _position.X = available.X;
            _position.Y = available.Y;


            // Any exception in this block, such as one from the send or from parsing the reply, is
            // logged and replaced by a fixed 200 × 100 size, so the origin is still set.
            try {
                EventProtocolCommunicator.UIPEvent evtCreate = new EventProtocolCommunicator.UIPEvent("public.element.render");
                evtCreate.AddProperty("element.class", Class);
                evtCreate.AddProperty("client.id", context.ClientProperties.Id);

                // Same option-prefix filter that AppendConcreteContent applies, so the options
                // sent for measuring match the ones written.
                foreach (Property optionProperty in _correspondingAbstractElement.Restrictions.Values)
                {
                    if (optionProperty.Name.StartsWith("option"))
                    {
                        evtCreate.AddProperty(optionProperty.Name, optionProperty.Value);
                    }
                }

                // The client and user font heights multiply and round up: 12 × 1.1 = 13.2 gives
                // 14.
                int fontSize = (int)Math.Ceiling(context.ClientProperties.FontHeight * context.UserProperties.FontHeight);
                // Kept so AppendConcreteContent can emit font.size; until Layout has run this
                // field is null and no font size is written.
                _fontSizeProperty = new Property("font.size", null, fontSize.ToString(CultureInfo.InvariantCulture));
                evtCreate.AddProperty("font.size", fontSize.ToString(CultureInfo.InvariantCulture));

                String ipAddress = context.UIPClientReference.IPAddress;
                // A new client is created on each layout call, on the client's IP address and port
                // 6789.
                EventProtocolCommunicator.EventProtocolClient elementEstimatorManager = new EventProtocolCommunicator.EventProtocolClient(ipAddress, 6789);
                EventProtocolCommunicator.UIPEvent evtFinished = elementEstimatorManager.SendEvent(evtCreate);
                
                // These defaults apply when the estimator returns no reply.
                int width = 100, height = 20;
                if (evtFinished != null)
                {
                    // Reply values are parsed with the en-US number format, so a dot is the
                    // decimal separator whatever the server culture; fractions round up, so 80.2
                    // gives 81.
                    width = (int)Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property)evtFinished.Properties["width"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                    height = (int)Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property)evtFinished.Properties["height"]).Value, CultureInfo.GetCultureInfo("en-US").NumberFormat));
                }

                // The key size term is added to the estimated width: an estimate of 81 with client
                // key size 20 and user factor 1.5 gives 81 + 30 = 111.
                _position.Width = width + (int)Math.Ceiling(context.ClientProperties.KeySize * context.UserProperties.KeySize);
                _position.Height = height;
            }
            catch (Exception e)
            {
                UIProtocolServer.Utils.Log.WriteException(e);
                _position.Width = 200;
                _position.Height = 100;
            }
            




            return _position;
        }

        public Hashtable Properties
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes nothing when the target has no owner document, as for an XmlDocument node itself.
        /// Text, restrictions and behaviors are read from the bound element, so
        /// AssignAbstractElement must have run.
        /// </summary>
        public void AppendConcreteContent(XmlElement element)
        {
            if (element.OwnerDocument != null)
            {
                XmlElement elementNode = element.OwnerDocument.CreateElement("element");
                elementNode.SetAttribute("class", Class);

                _position.AppendConcreteContent(elementNode);
                _textProperty.AppendConcreteContent("text", elementNode);

                foreach (Property optionProperty in _correspondingAbstractElement.Restrictions.Values)
                {
                    if (optionProperty.Name.StartsWith("option"))
                    {
                        optionProperty.AppendConcreteContent(elementNode);
                    }
                }

                // ADD THE MAIN CONTENT 
                SupportMethods.AppendBehaviors(((IAbstractWidget)_correspondingAbstractElement).Behaviors, "action", elementNode);

                // Each optional property is written only when non-null; font.size needs Layout to
                // have run, and selected needs that restriction on the bound element.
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
        /// Must precede Layout and AppendConcreteContent. A text passed to the constructor takes
        /// precedence over the label text.
        /// </summary>
        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;

            if (_textProperty == null)
            {
                _textProperty = _correspondingAbstractElement.Label.Text;
            }

            // Here selected is read from Restrictions, the same collection the options come from.
            if (_correspondingAbstractElement.Restrictions.ContainsKey("selected"))
            {
                _selectedProperty = (Property)_correspondingAbstractElement.Restrictions["selected"];
            }
        }





        #endregion
    }
}

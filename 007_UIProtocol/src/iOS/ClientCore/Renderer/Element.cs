/*
 * Builds one renderer element from an XML element node. It reads the class, position, style,
 * properties and behaviours; when a model attribute is present, it replaces the parsed properties
 * with "info" plus the bound model's properties. The content is a Widget when the element provider
 * knows a widget of that class, otherwise an interface fetched from the InterfaceManager and built
 * with the same provider. While bound, the element follows the model manager's PropertyChanged
 * notifications and reports added items and invalidations through PropertiesChanged, until
 * Dispose.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml;
using UIProtocol.Client;
using UIProtocol.ClientCore.Renderer;
using UIProtocol.IUIProtocolClientRenderer;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using UIProtocol.UiClientCore.Renderer;
using UiTv.Renderer;
using UiTv.Renderer.ModelManager;
using UiTv.Utils;
using Property = UiTv.Renderer.Property;

#endregion

namespace UIProtocol.iOS.ClientCore.Renderer
{
    public class Element : InterfaceNode, IDisposable
    {
        private readonly string _class;
        private readonly Hashtable _behaviours;
        private readonly Hashtable _properties;
        private readonly UIPStyle _uipStyle;
        private readonly InterfaceManager _interfaceManagerReference;
        private Model _boundModel;
        private Interface _contentInterface;
        private IWidget _contentWidget;
        private IPosition _position;

        public Element(XmlNode elementRootNode, InterfaceManager interfaceManagerReference,
            IElementProvider elementProvider)
        {
            _interfaceManagerReference = interfaceManagerReference;
            _properties = new Hashtable();
            _class = elementRootNode.Attributes["class"].Value;
            _position = new UIProtocol.ClientCore.Renderer.Position(elementRootNode.SelectSingleNode("position"));

            _uipStyle = new UIPStyle(elementRootNode.SelectSingleNode("style"));

            _properties = SupportMethods.ParseProperties(elementRootNode);
            _behaviours = SupportMethods.ParseBehaviours(elementRootNode);

            if (elementRootNode.Attributes != null && elementRootNode.Attributes["model"] != null)
            {
                // The looked-up model may be null. The element then follows no notifications, yet
                // the XML properties are still reduced to "info" below.
                var modelId = elementRootNode.Attributes["model"].Value;
                _boundModel = interfaceManagerReference.ModelManagerReference[modelId];

                // This subscribes to the manager's notifications for every model, so the handler
                // has to filter by the bound model's id itself; without a bound model there is
                // nothing to follow.
                if (_boundModel != null)
                    _interfaceManagerReference.ModelManagerReference.PropertyChanged +=
                        BoundModelPropertyChanged;

                // Of the XML-parsed properties only "info" survives binding, and a model property
                // also named "info" overwrites it in AddPropertiesSafely. Behaviours are not
                // reset.
                var infoProperty = (Property) _properties["info"];
                _properties = new Hashtable();
                if (infoProperty != null) _properties.Add(infoProperty.Name, infoProperty);

                if (_boundModel != null)
                {
                    if (_boundModel.Properties != null)
                    {
                        AddPropertiesSafely(_boundModel.Properties);
                    }
                }
            }
            // A widget known to the provider takes precedence. Only when there is none is the
            // class looked up as an interface, placed at this element's position.
            if (elementProvider.GetWidget(_class) != null)
            {
                _contentWidget = new Widget(this);
            }
            else
            {
                var newInterface = interfaceManagerReference.GetInterface(_class, false, _position);

                if (newInterface != null)
                {
                    _contentInterface = newInterface;
                    _contentInterface.Build(elementProvider);
                }
                else
                {
                    Log.Write(SeverityEnum.Warning, string.Format("Cannot fetch interace {0}", _class));
                }
            }
        }

        /// <summary>
        /// Copies every Property of the table into _properties by name, replacing an entry of the
        /// same name and adding the rest, so the last value for a name wins.
        /// </summary>
        private void AddPropertiesSafely(Hashtable properties)
        {
            foreach (object o in properties.Values)
            {
                var property = (Property) o;
                if (_properties.ContainsKey(property.Name))
                {
                    _properties[property.Name] = property;
                }
                else
                {
                    _properties.Add(property.Name, property);
                }
            }
        }

        private void BoundModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no listener nothing is reported, and the properties stay untouched even on
            // invalidation.
            if (PropertiesChanged == null) return;
            if (e.PropertyName.StartsWith("invalidate"))
            {
                // Regex.Split keeps captured groups, so "invalidate[menu]" gives split[1] ==
                // "menu", the id of the invalidated model.
                var regex = new Regex(string.Format(@"\[([a-zA-Z_$][a-zA-Z0-9_$]*(\.[a-zA-Z_$][a-zA-Z0-9_$]*)*)\]",
                    @","));
                var split = regex.Split(e.PropertyName);
                // _boundModel is not null here: the handler is attached only when a model was
                // bound, and the setter accepts only a Model.
                if (_boundModel.Id == split[1])
                {
                    // All current properties are reported as removed before the table is cleared,
                    // so listeners still see its contents during the call.
                    PropertiesChanged(new Hashtable(), _properties);
                    _properties.Clear();
                }
            }
            else
            {
                // Segments may be empty and the closing bracket is optional. "Model[menu][title]"
                // yields the matches "[menu]" and "[title]". "Model" yields none, so it is
                // ignored below.
                var definition = "[a-zA-Z0-9_$]*(\\.[a-zA-Z0-9_$]*)*";
                var regex =
                    new Regex(string.Format(@"\[{0}\]*", definition));
                var matches = regex.Matches(e.PropertyName);
                if (matches.Count > 1)
                {
                    // The first bracket must hold exactly this model's id. "Model[menu][title]"
                    // then builds a property named "title" carrying "menu:title", the model id and
                    // item joined by a colon.
                    if (string.Equals(string.Format("[{0}]", _boundModel.Id), matches[0].Value))
                    {
                        var modelIndex = matches[1].Value.Trim('[', ']');
                        var newProperty =
                            new Property(modelIndex, null,
                                string.Format("{0}:{1}", _boundModel.Id, modelIndex), null);
                        // Only names not yet present are reported; a change to an item already
                        // held raises nothing here.
                        if (!_properties.ContainsKey(newProperty.Name))
                        {
                            _properties.Add(newProperty.Name, newProperty);
                            var added = new Hashtable();
                            added.Add(newProperty.Name, newProperty);
                            PropertiesChanged(added, new Hashtable());
                        }
                    }
                }
            }
        }

        public string Class
        {
            get { return _class; }
        }

        public IPosition Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public IConcreteElement ConcreteElement { get; set; }

        public Hashtable Properties
        {
            get { return _properties; }
        }

        public Hashtable Style
        {
            get { return UIPStyle.Properties; }
        }

        /// <summary>
        /// Values that are not a Model are ignored. Setting a model leaves the subscription and the
        /// properties as they are; it only changes which id the change handler accepts.
        /// </summary>
        public INotifyPropertyChanged BoundModel
        {
            get { return _boundModel; }
            set
            {
                if (value is Model)
                    _boundModel = (Model) value;
            }
        }

        public UIPStyle UIPStyle
        {
            get { return _uipStyle; }
        }

        public Interface ContentInterface
        {
            get { return _contentInterface; }
        }

        public InterfaceManager InterfaceManagerReference
        {
            get { return _interfaceManagerReference; }
        }

        public IWidget ContentWidget
        {
            get { return _contentWidget; }
        }

        #region IDisposable Members

        /// <summary>
        /// Only the content that was built is disposed; the fields are nulled so a second call does
        /// nothing. The element stops following its bound model.
        /// </summary>
        public void Dispose()
        {
            _interfaceManagerReference.ModelManagerReference.PropertyChanged -= BoundModelPropertyChanged;
            if (_contentWidget != null)
            {
                _contentWidget.Dispose();
                _contentWidget = null;
            }
            if (_contentInterface != null)
            {
                _contentInterface.Dispose();
                _contentInterface = null;
            }
        }

        #endregion

        public override string ToString()
        {
            // "?" appears when there is no text property or its value is null. Class "button" with
            // text "OK" gives "EL: button(OK)" followed by a newline.
            var text = "?";
            if (_properties.ContainsKey("text"))
            {
                if (((Property) _properties["text"]).Value != null)
                {
                    text = ((Property) _properties["text"]).Value.ToString();
                }
            }
            return string.Format("EL: {0}({1}){2}", _class, text, Environment.NewLine);
        }

        public event PropertiesChangedDelegate PropertiesChanged;

        /// <summary>
        /// These are the behaviours parsed from the XML; unlike the properties, they are kept when
        /// the element is bound to a model.
        /// </summary>
        public Hashtable Behaviors
        {
            get { return _behaviours; }
        }
    }
}

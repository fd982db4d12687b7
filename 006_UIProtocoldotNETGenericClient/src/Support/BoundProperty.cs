using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using UiTv.Utils;
using UIProtocol.Client;
using UIProtocol.IUIProtocolClientRenderer;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.UiClientCore.Managers;
using UIProtocol.dotNET.GenericClient.Converters;

namespace UIProtocol.dotNET.GenericClient.Support
{
    /// <summary>
    /// Holds what is needed to bind one dependency property of an element to a model property, so
    /// bindings can be set and later cleared as a group.
    /// </summary>
    public struct BoundProperty
    {
        private readonly DependencyObject _element;
        private readonly IProperty _property;
        private readonly DependencyProperty _dp;
        private readonly IValueConverter _converter;

        /// <summary>
        /// Any argument may be null; a null property makes SetBindingToProperty do nothing, and a
        /// null or absent converter passes values through. The property comes as the IProperty
        /// that the node's tables hold.
        /// </summary>
        public BoundProperty(DependencyObject element, object property, DependencyProperty dp, IValueConverter converter = null)
        {
            _element = element;
            _property = (IProperty)property;
            _dp = dp;
            _converter = converter;
        }

        public IValueConverter Converter
        {
            get { return _converter; }
        }

        public DependencyProperty Dp
        {
            get { return _dp; }
        }

        public IProperty Property
        {
            get { return _property; }
        }

        public DependencyObject Element
        {
            get { return _element; }
        }
    }
}

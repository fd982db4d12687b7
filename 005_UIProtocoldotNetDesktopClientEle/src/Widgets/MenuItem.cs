/*
 * Answers to the class "public.menuItem" but produces nothing. Render and Dispose have empty
 * bodies, RenderToBase64EncodedBitmap returns null, and Widget returns null because no widget is
 * stored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using UIProtocol.Client;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.Client.WPF.Support;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.iOS.Client.Interfaces.Concrete;

using UIProtocol.dotNET.GenericClient.Support;
using UIProtocol.dotNET.GenericClient.Converters;

namespace UIProtocol.dotNet.DesktopClientElements.Widgets
{
    class MenuItem : IConcreteWidget
    {
        public string Class
        {
            get { return "public.menuItem"; }
        }

        public void Render(IWidget widget, Object args)
        {
        }

        public Object RenderToBase64EncodedBitmap(IWidget widget, Object args)
        {
            // Callers get null here instead of the render-response event the other widgets return.
            return null;
        }

        public IWidget Widget
        {
            get { return null; }
        }

        public void Dispose()
        {
        }
    }
}

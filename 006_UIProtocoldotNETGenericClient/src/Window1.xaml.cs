/*
 * Hosts the WPF client window and the renderer that draws server interfaces into it. The window
 * fills its pickers from the loaded element sets and from settings. On connect it selects the
 * element set, connects the client manager, builds the root interface against the element
 * provider, renders it into MainGrid, then sizes the window from the root's position properties.
 * Renderer resolves each node's class through ElementProvider, moves rendering onto the UI thread,
 * and renders single widgets to bitmaps on a separate STA thread. Size changes are held back by a
 * 1.5 second timer and then sent to the server as a single resize event.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UIProtocol.Client.ConcreteElements;
using UIProtocol.Client.WPF;
using UIProtocol.Client.WPF.Support;
using UIProtocol.dotNET.GenericClient.Providers;
using UIProtocol.iOS.ClientCore.Communication;
using UIProtocol.iOS.ClientCore.Renderer.ModelManager;
using UIProtocol.UiClientCore.Managers;
using UiTv.Renderer;
using EventProtocolCommunicator.EventHandlingObjects;
using UIProtocol.iOS.Client.Interfaces;
using UIProtocol.Client;
using UIProtocol.dotNET.GenericClient.Support;
using System.Threading;
using UIProtocol.iOS.Client.Interfaces.Concrete;
using EventProtocolCommunicator;
using System.Diagnostics;
using System.Windows.Threading;
using EventProtocolCommunicator.EventHandlingAPI;
using System.Collections.Generic;
using UIProtocol.ClientCore.Renderer;
using UIProtocol.dotNET.GenericClient.Interfaces;
using Property = UiTv.Renderer.Property;
using PropertySimple = EventProtocolCommunicator.Property;

namespace UIProtocol.dotNET.GenericClient
{
	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>
	public partial class Window1
	{


		#region private members
		/// <summary>
		/// Created before the Renderer, which needs its ModelManager, and then given that renderer
		/// back.
		/// </summary>
		private readonly ClientManager _clientManager;
		private readonly Renderer _renderer;
		private readonly UserDriveWatcher _userDriveWatcher = new UserDriveWatcher();
		/// <summary>
		/// The user whose drive is connected, sent on the next connect in place of the chosen one.
		/// </summary>
		private string _driveUser;
		#endregion

		#region constructor
        public Window1():this(true)
	    {
	    }

        /// <summary>
        /// 1500 ms, disabled at start; the tick handler disables it again, so each pause in
        /// resizing gives one tick.
        /// </summary>
        private DispatcherTimer _resizeTimer = new DispatcherTimer(){ Interval = new TimeSpan(0,0,0,0,1500), IsEnabled = false };
        public Window1(bool startEventServer)
		{
            this.InitializeComponent();
			// startEventServer goes straight to ClientManager; the parameterless constructor
			// passes true.
			_clientManager = new ClientManager(startEventServer);
		    _resizeTimer.Tick += this._resizeTimer_Tick;
		    // These handlers only set or clear _driveUser, which is read when Connect is clicked.
		    _userDriveWatcher.UserDriveConnected += userId => _driveUser = userId;
		    _userDriveWatcher.UserDriveDisconnected += userId => _driveUser = null;
			_renderer = new Renderer(_clientManager.ModelManager, this);
		    _clientManager.Renderer = _renderer;

            // Only the concrete ElementProvider exposes the loaded set infos. Each set becomes an
            // item whose Name is the set's Type, which the connect and selection handlers read
            // back.
            if (_renderer.ElementProvider is ElementProvider)
            {
                IElementSetInfo[] elementInfos = ((ElementProvider)_renderer.ElementProvider).ElementInfos;
                foreach (IElementSetInfo elementInfo in elementInfos)
                {
                    var comboBoxItem = new ComboBoxItem();                    
                    comboBoxItem.Content = String.Format("{0}: {1}", elementInfo.Type, elementInfo.ClientClass);
                    comboBoxItem.Name = elementInfo.Type;                    
                    elementsComboBox.Items.Add(comboBoxItem);
                }
                elementsComboBox.SelectedIndex = 0;
                if (elementInfos.Count() > 0)
                {
                    clientClassTextBox.Text = elementInfos[0].ClientClass;
                }
            }
            // Set after the loop, so the window opens showing the class from settings rather than
            // the first set's.
            clientClassTextBox.Text = TVController.Settings.Class;

            // Comma separated, with no trimming, so spaces around entries stay in the addresses;
            // these items have no Name and reach the default case when connecting.
            string[] ipAddresses = TVController.Settings.IpAddresses.Split(',');
            foreach (var ipAddress in ipAddresses)
            {
                var comboBoxItem = new ComboBoxItem();
                comboBoxItem.Content = ipAddress;
                connectToComboBox.Items.Add(comboBoxItem);
            }

            maximizeCheckbox.IsChecked = TVController.Settings.FullScreen;

		}
		#endregion

        public Renderer Renderer
        {
            get { return _renderer; }
        }

		#region events
		private void connectButton_Click(object sender, RoutedEventArgs e)
		{
            String clientClass = clientClassTextBox.Text;
		    String ipAddress = "127.0.0.1" ;
            String user = "0";

            // Selects on the chosen item's Name; items with an empty Name fall to the default
            // case, which connects to their displayed text.
            switch (((ComboBoxItem)connectToComboBox.Items[connectToComboBox.SelectedIndex]).Name)
            {
                case "localhsot":
		            ipAddress = "127.0.0.1";
                    break;
                case "SGS":
		            ipAddress = "10.0.2.4";
                    break;
                case "eduroam":
		            ipAddress = "203.0.113.10";
                    break;                
                default:
		            ipAddress = ((ComboBoxItem)connectToComboBox.Items[connectToComboBox.SelectedIndex]).Content.ToString();
                    break;
            }
            // The user id is that of a connected user drive, else the zero-based index of the
            // selected user entry, e.g. "User 2" gives "2".
            user = _driveUser ?? userComboBox.SelectedIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);
            this.ConnectionGrid.Visibility = Visibility.Hidden;


            // The set must be chosen before Build, since the provider resolves every class against
            // it.
            if (_renderer.ElementProvider is ElementProvider)
            {
                var elementSetName = ((ComboBoxItem)elementsComboBox.SelectedItem).Name;
                ((ElementProvider)_renderer.ElementProvider).SelectedElementSet = elementSetName;
            }
            _clientManager.Connect(clientClass, ipAddress, 600, 742, user);
            var rootInterface = _clientManager.GetRootInterface();
            // Build runs before Render, so every node is resolved through the provider before it
            // is drawn.
            rootInterface.Build(this._renderer.ElementProvider);
            _renderer.Render(rootInterface, new WPFElementRenderArgs(this.MainGrid, null, null, this._renderer));
            // Full screen is borderless, topmost and maximized. The root's "topmost" property can
            // only turn topmost off; a missing or unparsable value ends in the catch and the
            // window stays on top.
            if (maximizeCheckbox.IsChecked.Value)
            {
                this.WindowStyle = System.Windows.WindowStyle.None;
                this.Topmost = true;
                this.WindowState = WindowState.Maximized;

                try
                {
                    var topmost = bool.Parse((rootInterface.Position.Properties["topmost"] as Property).Value.ToString());
                    if (!topmost)
                    {
                        this.Topmost = false;
                    }
                }catch(Exception ex)
                {
                    Console.Write(ex.Message);
                }


            }
            else
            {
                // Default windowed size, which the root's width and height below can replace.
                MainWindow.Width = 1100;
                MainWindow.Height = 880;
            }
            // Applied in both modes. Both values are parsed before either is assigned, so a bad
            // height leaves the width unchanged too; on any failure the message is written and the
            // size stays as it was.
            try
            {
                var width = int.Parse((rootInterface.Position.Properties["width"] as Property).Value.ToString());
                var height = int.Parse((rootInterface.Position.Properties["height"] as Property).Value.ToString());
                MainWindow.Width = width;
                MainWindow.Height = height;
            }catch(Exception ex)
            {
                Console.Write(ex.Message);
            }

		}



	    private void other_Selected(object sender, RoutedEventArgs e)
	    {
	        string message = "Enter new adress of UIProtocol server";
            string title = "Add server";
            string input =Microsoft.VisualBasic.Interaction.InputBox(message, title, "127.0.0.1", 0, 0);
	        var item = (ComboBoxItem)connectToComboBox.Items[connectToComboBox.Items.Count - 1] ;
	        item.Selected -= this.other_Selected;
	        item.Content = input;
	        item.IsSelected = true;

	    }

        /// <summary>
        /// Copies the chosen set's client class into the text box, looking the set up by the item's
        /// Name.
        /// </summary>
        private void elementsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (ComboBoxItem) ((ComboBox) sender).SelectedItem;
            var name = selectedItem.Name;
            if (_renderer.ElementProvider is ElementProvider)
            {
                var elementInfo = ((ElementProvider) _renderer.ElementProvider).GetElementSetInfoByTypeName(name);
                clientClassTextBox.Text = elementInfo.ClientClass;
            }
        }

        /// <summary>
        /// Disables itself first, so it fires once per burst. The event is sent only when both the
        /// "public.interfaces" and "public.application" models exist and the application holds a
        /// "root"; it carries the root key and MainGrid's actual size.
        /// </summary>
        void _resizeTimer_Tick(object sender, EventArgs e)
        {
            this._resizeTimer.IsEnabled = false;
            UiTv.Renderer.ModelManager.Model interfacesModel = this._clientManager.ModelManager["public.interfaces"];
            if (interfacesModel != null)
            {
                UiTv.Renderer.ModelManager.Model applicationModel = this._clientManager.ModelManager["public.application"];
                if (applicationModel != null)
                {
                    UiTv.Renderer.ModelManager.ModelItem root = applicationModel.GetValueAsModelItemCopy("root");
                    if (root != null)
                    {
                        UIEvent resizeEvent = new UIEvent("public.window.resize");
                        resizeEvent.Properties.Add(new Property("root", root.Key));                        
                        resizeEvent.Properties.Add(new Property("width", MainGrid.ActualWidth));
                        resizeEvent.Properties.Add(new Property("height", MainGrid.ActualHeight));
                        this._clientManager.UIEventManager.Send(resizeEvent);
                    }
                }
            }
        }

        /// <summary>
        /// Stop then Start restarts the interval, so the tick comes 1.5 s after the last size
        /// change; e.g. changes at 0 s and 1 s give one tick at 2.5 s.
        /// </summary>
        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this._resizeTimer.IsEnabled = true;
            this._resizeTimer.Stop();
            this._resizeTimer.Start();            
        }

        /// <summary>
        /// Disposes the client and renderer, shuts the application down, then kills the process,
        /// which ends it at once whatever threads are still running.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            _clientManager.Dispose();
            _renderer.Dispose();
            Application.Current.Shutdown();
            Process.GetCurrentProcess().Kill();
        }

        private void userComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }


        #endregion
	}

    /// <summary>
    /// Renders interface trees through the element provider, marshalling onto the window's
    /// dispatcher, and renders single widgets to Base64 bitmaps on request.
    /// </summary>
    public class Renderer : UIProtocol.Client.IUIProtocolClientRenderer, IDisposable
	{
        #region renderer interface implementation
        #region private members
        /// <summary>
        /// Created in the constructor, so the plug-in scan runs when the Renderer is built.
        /// </summary>
        private readonly ElementProvider _elementProvider;
        private readonly ModelManager _modelManagerReference;
        private Panel _rootPanel;
        #endregion
        public IUIProtocolClientRenderer.IElementProvider ElementProvider
        {
            get { return this._elementProvider; }
        }

        /// <summary>
        /// Rendering to a bitmap runs on a new STA thread, as WPF elements need one; the caller
        /// blocks until it finishes and gets the resulting event, or null for an element class that
        /// the selected set does not provide.
        /// </summary>
        public object RenderElementBitmap(object requestObj)
        {
            EventProtocolCommunicator.UIPEvent response = null;
            var thread =
                new Thread(new ThreadStart(() => { response = RenderElementBitmapJob(requestObj); }));
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            thread.Join();                
            return response;
        }

        /// <summary>
        /// Converts a simple event into a generic one, renders it, then copies the result's id and
        /// properties back into a simple event; null stays null.
        /// </summary>
        public object RenderElementBitmapFromSimple(object request)
        {
            // Each property of the simple request is copied by name and value into the generic
            // event that the bitmap job reads.
            var simpleRequest = (UipEventSimple)request;
            var gRequest = new EventProtocolCommunicator.EventHandlingObjects.Event();
            var gRequestProps = gRequest.getProperties();
            foreach (object propObj in simpleRequest.Properties)
            {
                var prop = (PropertySimple) propObj;
                gRequestProps.Add(prop.Name, prop.Value);
            }


            var gResult = (EventProtocolCommunicator.UIPEvent) RenderElementBitmap(gRequest);
            if (gResult == null) return null;
            var simpleResult = new UipEventSimple(gResult.Id);
            foreach (var propObj in gResult.Properties.Values)
            {
                var prop = (EventProtocolCommunicator.Property) propObj;
                simpleResult.AddProperty(prop.Name, prop.Value);
            }
            return simpleResult;

        }

        public IClientInfo ClientInfo{get{ return this._clientInfo; }}
        private IClientInfo _clientInfo;
        public Panel RootPanel
        {
            get
            {
                return _rootPanel;
            }
        }

        /// <summary>
        /// Only WPFElementRenderArgs are handled, and other args are ignored. On the UI thread, a
        /// container root is rendered into a fresh Grid that becomes RootPanel and is then placed
        /// into the target when the target is a Panel. Called from any other thread, the same call
        /// is run on the target's dispatcher, and this method waits for it.
        /// </summary>
        public void Render(IUIProtocolInterface uiprotocolInterface, object args)
		{
            UIElement element;
            if (args is WPFElementRenderArgs)
            {
                element = ((WPFElementRenderArgs) args).TargetElement;
            }
            else
            {
                return;
            }
            if (element.Dispatcher.Thread == Thread.CurrentThread)
			{
			    InterfaceNode rootNode = uiprotocolInterface.RootNode;
				uiprotocolInterface.RenderArgs = args;


			    // A new Grid on every render, so RootPanel always refers to the latest tree.
			    Grid targetPanel = new Grid{Margin = new Thickness(0)};
			    _rootPanel = targetPanel;
				if (rootNode is IContainer)
				{					
                    RenderContainer((IContainer) rootNode, new WPFElementRenderArgs(targetPanel,((WPFElementRenderArgs)args).Layout,  ((WPFElementRenderArgs)args).Position, this));
				}

			    if (element is Panel)
			    {
			        GenericClientSupportMethods.PlaceWidget(targetPanel, element, ((WPFElementRenderArgs) args).Position,
			                                                ((WPFElementRenderArgs) args).Layout, _modelManagerReference);
			    }
			}
			else
			{
                element.Dispatcher.Invoke(new RenderDelegate(Render), new Object[] { uiprotocolInterface, args });
			}
		}

        private delegate void RenderDelegate(IUIProtocolInterface uiprotocolInterface, object args);

        /// <summary>
        /// An unknown container class falls back to the generic container, so its children still
        /// render; the concrete element is stored on the node before Render runs.
        /// </summary>
        public void RenderContainer(IContainer container, object wpfContainerRenderArgs)
        {
            IConcreteContainer concreteContainer = this._elementProvider.GetContainer(container.Class);
            if (concreteContainer == null)
			{
                concreteContainer = new UIProtocol.IUIProtocolClientRenderer.Generic.GenericContainer();
            }
            // save concrete element to containers node
            container.ConcreteElement = concreteContainer;
			// let concrete container handle rendering
            concreteContainer.Render(container, wpfContainerRenderArgs);
        }

        public void RenderWidget(IWidget widget, object wpfWidgetRenderArgs)
        {
            // Unlike containers, a widget class the selected set lacks is skipped: nothing is
            // drawn and ConcreteElement is left unset.
            IConcreteWidget concreteWidget = this._elementProvider.GetWidget(widget.Class);
            if (concreteWidget == null)
			{
				return;
            }
            // save concrete element to container node
            widget.ConcreteElement = concreteWidget;
            // let concrete widget handle rendering
            concreteWidget.Render(widget, wpfWidgetRenderArgs);
        }
        #endregion

        #region constructor
        public Renderer(ModelManager modelManagerReference, Window1 window1)
		{          
			this._modelManagerReference = modelManagerReference;
            this._elementProvider = new ElementProvider();            
			this._window1 = window1;
		}
        #endregion
        public ModelManager ModelManagerReference { get { return _modelManagerReference; } }

        public Window1 MainWindow
        {
            get { return _window1; }
        }    

	    private readonly Window1 _window1;

        public void SetWorkingOverlay(bool working)
        {
            // Runs on the window's dispatcher thread, and calls from other threads are marshalled
            // there and waited on.
            if (_window1.Dispatcher.Thread == Thread.CurrentThread)
            {
                _window1.WorkingGrid.Visibility = working ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                _window1.Dispatcher.Invoke(new SetWorkingOverlayDelegate(SetWorkingOverlay),new object[]{working});            
            }
        }
        private delegate void SetWorkingOverlayDelegate(bool visible);

        #region Dispose
        public void Dispose()
        {
        }
        #endregion
		/// <summary>
		/// Runs on the STA thread made by RenderElementBitmap. The "element.class" property picks
		/// the widget renderer, and null is returned when the selected set has no such class.
		/// </summary>
		private EventProtocolCommunicator.UIPEvent RenderElementBitmapJob(object args)
		{
		    EventProtocolCommunicator.EventHandlingObjects.Event requestObj = (EventProtocolCommunicator.EventHandlingObjects.Event) args;
		    string concreteWidgetRendererClazz =requestObj.getProperties()["element.class"];

		    var concreteWidget = _elementProvider.GetWidget(concreteWidgetRendererClazz);
		    if (concreteWidget == null) return null;
		    // create property list
		    System.Collections.Hashtable properties = new System.Collections.Hashtable();
		    // Every request property is copied both into the widget's properties and into its
		    // style, under the same keys.
		    foreach (var property in requestObj.getProperties())
		    {
		        properties.Add(property.Key, new Property(property.Key, property.Value));
		    }
		    // create style
		    UIPStyle style = new UIPStyle();
		    foreach (var property in requestObj.getProperties())
		    {
		        style.Properties.Add(property.Key, new Property(property.Key, property.Value));
		    }
		    // create dummy widget
		    DummyWidget widget = new DummyWidget(concreteWidgetRendererClazz, properties, null, concreteWidget, style);
		    // With either size given, the widget gets an absolute position at 0,0 with the sizes
		    // supplied. For example, only "position.width" = 200 gives x 0, y 0, width 200 and no
		    // height.
		    if (requestObj.getProperties().ContainsKey("position.width")
		        || requestObj.getProperties().ContainsKey("position.height"))
		    {
		        // prepare position
		        List<UiTv.Renderer.Property> absolutePositionedProperties = new List<Property>();
		        // position by default stretch, for generating bitmap of size width and height - absolute position needs to be set
		        absolutePositionedProperties.Add(new Property("x", "0"));
		        absolutePositionedProperties.Add(new Property("y", "0"));
		        if (requestObj.getProperties().ContainsKey("position.width"))
		        {
		            absolutePositionedProperties.Add(new Property("width", requestObj.getProperties()["position.width"]));
		        }
		        if (requestObj.getProperties().ContainsKey("position.height"))
		        {
		            absolutePositionedProperties.Add(new Property("height", requestObj.getProperties()["position.height"]));
		        }
		        widget.Position = new UIProtocol.ClientCore.Renderer.Position(absolutePositionedProperties);
		    }

		    // render it
		    Canvas canvas = new Canvas();
		    // A fresh Canvas not attached to the window serves as the render target, so the
		    // visible interface is left untouched.
		    WPFElementRenderArgs wpfWidgetRenderArgs = new WPFElementRenderArgs(canvas, null, widget.Position, this);
		    // return resulting event
		    return (EventProtocolCommunicator.UIPEvent)concreteWidget.RenderToBase64EncodedBitmap(widget, wpfWidgetRenderArgs);

		}
	}
}

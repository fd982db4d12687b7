/*
 * Lays out a trigger widget as a button and writes it into the concrete UI XML. Layout sends a
 * render event to the connected client to have the label measured. It sizes the button from the
 * returned width and height, never below the context's target size, and without such an answer it
 * falls back to a per-client estimate. Layout leaves the position and font properties in fields
 * that AppendConcreteContent later serializes. So AssignAbstractElement must run before Layout,
 * and Layout before AppendConcreteContent, for sizes and styles to be filled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
 
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Support;

using EventProtocolCommunicator;
using Property = WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Property;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets
{
	public class UIPButton : IConcreteWidget
	{
		//Private member fields
		readonly List<Type> _compliesTo;
		/// <summary>
		/// Set by AssignAbstractElement; Layout and AppendConcreteContent read its Label straight
		/// away, so it has to be assigned before either runs.
		/// </summary>
		private IAbstractElement _correspondingAbstractElement;
		private Position _position;
		/// <summary>
		/// Font properties filled by Layout and written into the style element by
		/// AppendConcreteContent only when non-null.
		/// </summary>
		private Property _fontHeightProperty;
		private Property _fontFamilyProperty;
		private Property _fontColorProperty;

		public UIPButton()
		{
			// CompliesToAbstractElement compares exact runtime types, so only
			// TriggerAbstractWidget itself matches and subclasses do not.
			_compliesTo = new List<Type>();
			_compliesTo.Add(typeof (TriggerAbstractWidget));
			_position = new Position();
		}

		public string Class
		{
			get { return "public.button"; }
		}

		public Position Position
		{
			get { return _position; }
			set { _position = value; }
		}

		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		{
			var uipEvent = new UIPEvent("public.element.render");

			// The resolved font height is rounded up and formatted invariantly, e.g. 13.2 becomes
			// "14".
			_fontHeightProperty = new Property("font.size", null,
			 			 ((int)Math.Ceiling(context.FontHeightResolved)).ToString(CultureInfo.InvariantCulture));
			uipEvent.AddProperty("element.class", Class);
			uipEvent.AddProperty("client.id", context.ClientProperties.Id);

			// Label text is resolved from the model by key first; the literal value is used only
			// when the key is empty or resolves to an empty string.
			if ((_correspondingAbstractElement.Label != null) && (_correspondingAbstractElement.Label.Text != null))
			{
				Property textProperty = _correspondingAbstractElement.Label.Text;
				string text = "";

				if (!string.IsNullOrEmpty(textProperty.Key))
				{
					text = context.ModelManager.ResolveKeyValue(textProperty.Key);
				}
				if (string.IsNullOrEmpty(text) && (!string.IsNullOrEmpty(textProperty.Value)))
					text = textProperty.Value;

				uipEvent.AddProperty("text", text);
			}
			if (_fontHeightProperty != null)
				uipEvent.AddProperty("font.size", _fontHeightProperty.Value);

			// Measurement is a synchronous round trip to the client's IP address on port 6789, and
			// its reply drives the button size.
			var ipAddress = context.UIPClientReference.IPAddress;
			var client = new EventProtocolClient(ipAddress, 6789);

			UIPEvent response = client.SendEvent(uipEvent);

			// A response with width and height is parsed; no response, or an error response without
			// them, falls back to the estimate below.
			if (response != null && response.Properties["width"] != null && response.Properties["height"] != null)
			{
				// Sizes are parsed with the en-US number format, so a dot decimal separator is
				// expected, and rounded up, e.g. "87.3" gives 88.
				var width = (int) Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property) response.Properties["width"]).Value,
				                                        CultureInfo.GetCultureInfo("en-US").NumberFormat));
				var height =(int) Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property) response.Properties["height"]).Value,
				                                        CultureInfo.GetCultureInfo("en-US").NumberFormat));

				// Each dimension takes the larger of the measured and target size: measured 88
				// against a target width of 120.5 yields ceil(120.5) = 121.
				if (width >= context.TargetSizeResolved.Width)
				{
					_position.Width = width;
				}
				else
				{
					_position.Width = (int) Math.Ceiling(context.TargetSizeResolved.Width);
				}

				if (height >= context.TargetSizeResolved.Height)
				{
					_position.Height = height;
				}
				else
				{
					_position.Height = (int) Math.Ceiling(context.TargetSizeResolved.Height);
				}
			}
			else
			{
				// Fallback font size is client font height times user scale, rounded up; e.g. 16 ×
				// 1.25 = 20 gives ceil(0.5 × 20) = 10 pixels per character.
				var fontSize = (int)Math.Ceiling(context.ClientProperties.FontHeight * context.UserProperties.FontHeight);

				var pixelsPerChar = (int)Math.Ceiling(0.5 * fontSize);
				// 20 characters are assumed unless the label has a literal value, in which case
				// the length of the resolved text is used.
				var labelLength = 20;
				if (_correspondingAbstractElement.Label != null && _correspondingAbstractElement.Label.Text != null && _correspondingAbstractElement.Label.Text.Value != null)
				{
					Property textProperty = _correspondingAbstractElement.Label.Text;
					string text = "";

					if (!string.IsNullOrEmpty(textProperty.Key))
					{
						text = context.ModelManager.ResolveKeyValue(textProperty.Key);
					}
					if (string.IsNullOrEmpty(text) && (!string.IsNullOrEmpty(textProperty.Value)))
						text = textProperty.Value;

					labelLength = (text).Length;
				}

				// Only the ios.iphone client gets an explicit size here: width is at least 150,
				// e.g. 10 pixels × 20 chars = 200, and height is fixed at 50. The other cases only
				// set the font size and a FFFFFF or 000000 font color and leave width and height
				// as they were.
				switch (context.ClientProperties.Id)
				{
					case "cz.brabevo.uip.client.wpf.touchscreen":
						_fontHeightProperty = new Property("font.size", null, fontSize.ToString(CultureInfo.InvariantCulture));
						_fontColorProperty = new Property("font.color", null, "FFFFFF");
						break;
					case "cz.brabevo.uip.client.ios.iphone":
						_position.Width = (int) Math.Max(150, Math.Ceiling(pixelsPerChar*labelLength*1.0));
						_position.Height = 50;
						_fontHeightProperty = new Property("font.size", null, fontSize.ToString(CultureInfo.InvariantCulture));
						_fontColorProperty = new Property("font.color", null, "FFFFFF");
						break;
					case "cz.brabevo.uip.client.wpf.desktop":
					default:
						_fontHeightProperty = new Property("font.size", null, fontSize.ToString(CultureInfo.InvariantCulture));
						_fontColorProperty = new Property("font.color", null, "000000");
						break;
				}
			}
			// The button always takes the offered origin; the available width and height play no
			// part in its size.
			_position.X = available.X;
			_position.Y = available.Y;

			return _position;
		}


		public Hashtable Properties { get; private set; }

		/// <summary>
		/// Emits an element node with the position, behaviors bound to mouse.up, the label text,
		/// and a style child holding the label color as background plus the font properties.
		/// Nothing is written when the target has no owner document.
		/// </summary>
		public void AppendConcreteContent(XmlElement element)
		{
			if (element.OwnerDocument != null)
			{

				var button = element.OwnerDocument.CreateElement("element");
				button.SetAttribute("class", Class);

				_position.AppendConcreteContent(button);
				XmlElement style = element.OwnerDocument.CreateElement("style");

				SupportMethods.AppendBehaviors(((IAbstractWidget)_correspondingAbstractElement).Behaviors, "mouse.up", button);

				if (_correspondingAbstractElement.Label != null && _correspondingAbstractElement.Label.Text != null)
					_correspondingAbstractElement.Label.Text.AppendConcreteContent("text", button);

				if (_correspondingAbstractElement.Label != null && _correspondingAbstractElement.Label.Color != null)
					_correspondingAbstractElement.Label.Color.AppendConcreteContent("background", style);
				
				//Adding style later for better readability
				button.AppendChild(style);

				// These come from the last Layout call; before any layout they are null and
				// skipped.
				if (_fontHeightProperty != null)	_fontHeightProperty.AppendConcreteContent(style);
				if (_fontColorProperty != null)	_fontColorProperty.AppendConcreteContent(style);
				if (_fontFamilyProperty != null) _fontFamilyProperty.AppendConcreteContent(style);

				element.AppendChild(button);
			}
		}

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
	}
}

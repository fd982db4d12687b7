/*
 * Lays out a display widget as a text element and serializes it to the concrete UI XML. Layout
 * resolves the label text and sends a render event to the connected client to have it measured. If
 * the measured width exceeds three quarters of the available width, it asks again with a fixed
 * width. Any exception on that path is logged, and Layout then estimates the size from the
 * character count, with per-client font colors and truncation. AppendConcreteContent writes the
 * position and font properties that Layout left in fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UIProtocolServer.Utils;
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
	public class UIPText : IConcreteWidget
	{
		//Private member fields
		readonly List<Type> _compliesTo;
		/// <summary>
		/// Layout dereferences its Label, so AssignAbstractElement has to run first.
		/// </summary>
		private IAbstractElement _correspondingAbstractElement;
		private Position _position;
		private Property _fontSizeProperty;
		private Property _fontColorProperty;
		private Property _fontFamilyProperty;
		/// <summary>
		/// Text source: a constructor argument takes precedence over the abstract element's label
		/// text.
		/// </summary>
		private Property _textProperty;
		/// <summary>
		/// Cache of the model lookup for the text key. Once non-null it is reused on later Layout
		/// calls, so later model changes to that key are not seen, while a null result is looked up
		/// again each time.
		/// </summary>
		private string _resolvedValue;

		public UIPText()
		{
			// Properties starts empty; each entry added to it is written into the element by
			// AppendConcreteContent.
			Properties=new Hashtable();
			_compliesTo=new List<Type>();
			_compliesTo.Add(typeof (DisplayAbstractWidget));
			_position=new Position();
		}

		public UIPText(Property textProperty)
		{
			Properties=new Hashtable();
			_textProperty=textProperty;
			_compliesTo = new List<Type>();
			_compliesTo.Add(typeof(DisplayAbstractWidget));
			_position = new Position();
		}

		public string Class
		{
			get { return "public.text"; }
		}
		public Position Position
		{
			get { return _position; }
			set { _position = value; }
		}
		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		{
			try
			{
				// With a text property, the label is its resolved key value, else its literal
				// value, which may be null. Without one, the abstract label's literal value is
				// used.
				var label = _correspondingAbstractElement.Label.Text != null ? _correspondingAbstractElement.Label.Text.Value : null;
				if (_textProperty != null)
				{
					if (_resolvedValue == null)
					{
						_resolvedValue = context.ModelManager.ResolveKeyValue(_textProperty.Key);
					}
					if (_resolvedValue != null)
						label = _resolvedValue;
					else
						label = _textProperty.Value;
				}

				var uipEvent = new UIPEvent("public.element.render");
				uipEvent.AddProperty("element.class", Class);
				uipEvent.AddProperty("client.id", context.ClientProperties.Id);
				if (label != null)
					uipEvent.AddProperty("text", label);

				// Client font height times user scale, rounded up, e.g. 14 × 1.1 = 15.4 gives 16;
				// it is also kept in _fontSizeProperty for serialization.
				var fontHeight = (int) Math.Ceiling(context.ClientProperties.FontHeight*context.UserProperties.FontHeight);
				_fontSizeProperty = new Property("font.size", null,
				                                 fontHeight.ToString(CultureInfo.InvariantCulture));
				uipEvent.AddProperty("font.size", fontHeight.ToString(CultureInfo.InvariantCulture));

				var ipAddress = context.UIPClientReference.IPAddress;
				var client = new EventProtocolClient(ipAddress, 6789);
				var response = client.SendEvent(uipEvent);


				// 100 by 20 stands when there is no response or an error response.
				var width = 100;
				var height = 20;
				if (response != null)
				{
					if (response.Id != "public.response.error")
					{
						// A non-error response must carry width and height; a missing one throws
						// here and is caught, which sends Layout to the estimate below.
						width = (int) Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property) response.Properties["width"]).Value,
						                                        CultureInfo.GetCultureInfo("en-US").NumberFormat));
						height = (int) Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property) response.Properties["height"]).Value,
						                                         CultureInfo.GetCultureInfo("en-US").NumberFormat));
					}
					else
					{
						Log.Write(SeverityEnum.Error, "Error response from client");
					}
				}


				// Text wider than 75% of the available width is measured again at max(75%, 200).
				// For example, 600 available and 500 measured exceeds 450, so it is remeasured at
				// width 450 with x and y sent as 0.
				if (width > available.Width*0.75)
				{
					uipEvent = new UIPEvent("public.element.render");
					uipEvent.AddProperty("element.class", Class);
					if (label != null)
						uipEvent.AddProperty("text", label);

					uipEvent.AddProperty("font.size", fontHeight.ToString(CultureInfo.InvariantCulture));
					var newWidth = Math.Max((int) (available.Width*0.75), 200);
					uipEvent.AddProperty("position.width", newWidth.ToString(CultureInfo.InvariantCulture));
					uipEvent.AddProperty("position.x", "0");
					uipEvent.AddProperty("position.y", "0");

					client = new EventProtocolClient(ipAddress, 6789);
					var newResponse = client.SendEvent(uipEvent);

					if (newResponse.Id != "public.response.error")
					{
						width = (int) Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property) newResponse.Properties["width"]).Value,
						                                        CultureInfo.GetCultureInfo("en-US").NumberFormat));
						height = (int) Math.Ceiling(Double.Parse(((EventProtocolCommunicator.Property) newResponse.Properties["height"]).Value,
						                                         CultureInfo.GetCultureInfo("en-US").NumberFormat));
					}
					else
					{
						Log.Write(SeverityEnum.Error, "Error response from client");
					}
				}


				// The scaled key size, rounded up, is added to the measured width, e.g. 450 +
				// ceil(30 × 1.2) = 486.
				_position.Width = width +
				                  (int)
				                  Math.Ceiling(context.ClientProperties.KeySize*context.UserProperties.KeySize);
				_position.Height = height;


				_position.X = available.X;
				_position.Y = available.Y;

				return _position;
			}
			catch (Exception e)
			{
				// Any failure in lookup, messaging or parsing lands here, and the code below
				// estimates the size instead.
				Log.WriteException(e);
			}

			// Estimate from the abstract label's literal value, or 30 characters without one.
			// Width is chars × ceil(0.7 × size) and height ceil(1.3 × size), so 10 chars at size
			// 20 give 140 by 26.
			int labelLength = 30;
			if (_correspondingAbstractElement.Label.Text != null && _correspondingAbstractElement.Label.Text.Value!=null)
				labelLength = _correspondingAbstractElement.Label.Text.Value.ToString(CultureInfo.InvariantCulture).Length;

			int fontSize = (int)Math.Ceiling(context.ClientProperties.FontHeight*context.UserProperties.FontHeight);

			int pixelsPerChar = (int)Math.Ceiling(0.5 * fontSize);

			_position.Width = (labelLength * (int)Math.Ceiling(0.7 * fontSize));
			_position.Height = (int)Math.Ceiling(1.3 * fontSize);
			

			_fontSizeProperty = new Property("font.size", null, fontSize.ToString(CultureInfo.InvariantCulture));

			// Touchscreen clients get a FFFFFF font color and a height of 0.9 × font size,
			// ios.iphone gets FFFFFF, and desktop or unknown clients get 000000 with no
			// truncation.
			switch (context.ClientProperties.Id)
			{
				case "cz.brabevo.uip.client.wpf.touchscreen":

					_fontColorProperty = new Property("font.color", null, "FFFFFF");
					_position.Height = (int)Math.Ceiling(0.9 * fontSize);

					if (_position.Width > available.Width)
					{
						//Fit text to size
						int numberOfChars = (int)Math.Floor(available.Width / (double)pixelsPerChar);

						if (_correspondingAbstractElement.Label.Text != null && _correspondingAbstractElement.Label.Text.Value!=null && _correspondingAbstractElement.Label.Text.Value.Length > numberOfChars)
						{
							if (_correspondingAbstractElement.Label.Text.Value!=null)
								_correspondingAbstractElement.Label.Text.Value = _correspondingAbstractElement.Label.Text.Value.Substring(0, numberOfChars - 3) + " ...";
							_position.Width = available.Width;
						}
					}

					break;
				case "cz.brabevo.uip.client.ios.iphone":
					// A negative available width returns a zero-width position at the offered
					// origin without setting a font color.
					if (available.Width < 0)
						return new Position(available.X, available.Y, 0, available.Height);

					_fontColorProperty = new Property("font.color", null, "FFFFFF");
					// Unlike the touchscreen case, the width is clamped to the available width
					// even when the label needs no cutting.
					if (_position.Width > available.Width)
					{
						//Fit text to size
						int numberOfChars = (int)Math.Floor(available.Width / (double)pixelsPerChar);

						if (_correspondingAbstractElement.Label.Text != null && _correspondingAbstractElement.Label.Text.Value!=null && _correspondingAbstractElement.Label.Text.Value.Length > numberOfChars)
						{
							_correspondingAbstractElement.Label.Text.Value = _correspondingAbstractElement.Label.Text.Value.Substring(0, numberOfChars - 3) + " ...";
						}
						_position.Width = available.Width;
					}
					break;

				case "cz.brabevo.uip.client.wpf.desktop":
				default:
					_fontColorProperty = new Property("font.color", null, "000000");
					break;
			}

			_position.X = available.X;
			_position.Y = available.Y;

			return _position;
		}

		public Hashtable Properties { get; private set; }



		/// <summary>
		/// Writes an element node with the position, the text property as "text", every entry of
		/// Properties, and a style child with the font properties. Nothing is written when the
		/// target has no owner document.
		/// </summary>
		public void AppendConcreteContent(XmlElement element)
		{
			if (element.OwnerDocument != null)
			{

				var textElement = element.OwnerDocument.CreateElement("element");
				textElement.SetAttribute("class", Class);
				var style = element.OwnerDocument.CreateElement("style");

				_position.AppendConcreteContent(textElement);
			    // _textProperty comes from the constructor or AssignAbstractElement; it is null when
			    // the element has no label text, and then no text is written.
			    if (_textProperty != null)
			        _textProperty.AppendConcreteContent("text", textElement);


			    if (_fontSizeProperty != null)
					_fontSizeProperty.AppendConcreteContent(style);
				if (_fontColorProperty != null)
					_fontColorProperty.AppendConcreteContent(style);
				if (_fontFamilyProperty != null)
					_fontFamilyProperty.AppendConcreteContent(style);

				foreach (Property property in Properties.Values)
					property.AppendConcreteContent(textElement);

				textElement.AppendChild(style);
				element.AppendChild(textElement);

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
			// The label text becomes the text source only when the constructor supplied none.
			if (_textProperty == null)
				_textProperty = _correspondingAbstractElement.Label.Text;
		}
	}
}

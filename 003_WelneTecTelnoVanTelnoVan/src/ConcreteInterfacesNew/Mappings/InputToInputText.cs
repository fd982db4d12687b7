/*
 * Maps a free-text input widget onto a warning text, a label and a text input field, in that list
 * order. CheckAndInit builds all three elements. The warning's text comes from the label's
 * "validation" property and its visibility from the widget's "validation.notify" property. The
 * mapping is accepted by target resolution or, for widgets without options, by client support.
 * Layout puts label and field in a row and places the warning either to their right or on a line
 * below, sharing the container's LabelToElementOffset between the non-final and final passes. The
 * password mapping derives from this class and reuses these protected fields and this Layout.
 */
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.Support;
using System;
using System.Xml;
namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
 {
	class InputToInputText:IMapping
	 {
		/// <summary>Main Context of the application.</summary>
		protected WelneTec.TelnoVan.TelnoVan.Context.Context _context;

		/// <summary>Reference to the AbstractInputWidgetGraph in the AOC.</summary>
		protected IAbstractElement _abstractElement;

		/// <summary>List of all Elements whichs the Widget maps to.</summary>
		protected List<IConcreteElement> _mappedElements;

		/// <summary>Text element for the label.</summary>
		protected UIPText _labelText;

		/// <summary>Input text element</summary>
		protected UIPInputText _concreteInputText;

		/// <summary>text element for the warning notification</summary>
		protected UIPText _warningText;

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.CheckAndInit"/>
		public virtual bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
		 {
			if (!(abstractElement is InputAbstractWidget))
				return false;

			_abstractElement = abstractElement;
			_context = context;
			_mappedElements = new List<IConcreteElement>();

			// Default warning text with no key, used when the label defines no "validation"
			// property.
			String textValue = "warning";
			String textKey = null;

			if (_abstractElement.Label.Properties.ContainsKey("validation"))
			 {
				Property warningTextProperty = (Property)_abstractElement.Label.Properties["validation"];
				textValue = warningTextProperty.Value;
				textKey = warningTextProperty.Key;
			 }

			_warningText = new UIPText(new Property("text", textKey, textValue));

			// If the widget has a "validation.notify" property, its key and value become the
			// warning's "visible" property, so the warning's visibility follows that value.
			// Otherwise no visibility property is added.
			Property warningProperty = (Property)_abstractElement.Properties["validation.notify"];
			if (warningProperty != null)
			 {
				_warningText.Properties.Add("visible", new Property("visible",
					 warningProperty.Key,
					 warningProperty.Value));
			 }

			_mappedElements.Add(_warningText);
			_warningText.AssignAbstractElement(abstractElement);

			_labelText = new UIPText();
			_mappedElements.Add(_labelText);
			_labelText.AssignAbstractElement(abstractElement);

			_concreteInputText = new UIPInputText();
			_mappedElements.Add(_concreteInputText);
			_concreteInputText.AssignAbstractElement(abstractElement);

			// Target resolution happens before the option test below, so a targeted widget that
			// has options can still be accepted.
			if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.text");
			 }

			//checks for options, can only handle no options bxecomes of naming conventions
			if (_abstractElement.Restrictions.ContainsKey("option.0"))
				return false;

			// Reached only for widgets without an "option.0" restriction. The client check
			// receives all three mapped elements.
			if (SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
				return true;

			return false;
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.Layout"/>
		public virtual Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		 {
			if (!final)
			 {
				Position labelPos = _labelText.Layout(available, context, final, containerReference);
				Position inputTextPos = _concreteInputText.Layout(new Position(available.X + labelPos.Width, available.Y, available.Width - labelPos.Width, available.Height), context, final, containerReference);
				// The warning is first placed to the right of the field, after a gap of
				// KeySizeResolved rounded up; a size of 12.3 gives a gap of 13.
				Position warningPos = _warningText.Layout(new Position(available.X + labelPos.Width + inputTextPos.Width + (int)Math.Ceiling(context.KeySizeResolved), available.Y, available.Width - labelPos.Width - inputTextPos.Width, available.Height), context, final, containerReference);

				// When label and field together take more than half the available width, the
				// warning is laid out again below the taller of the two, indented by the label
				// width plus the gap. Example: in a width of 400, a 100-wide label and a 150-wide
				// field sum to 250, which is more than 200, so the warning moves below.
				if (labelPos.Width + inputTextPos.Width > available.Width / 2)
				 {
					//arrange elements vertical
					warningPos = _warningText.Layout(new Position(available.X + labelPos.Width + (int)Math.Ceiling(context.KeySizeResolved), available.Y + Math.Max(labelPos.Height, inputTextPos.Height), available.Width - labelPos.Width, available.Height - Math.Max(labelPos.Height, inputTextPos.Height)), context, final, containerReference);
				 }

				// Only raises the shared offset, so the final pass can align every field at the
				// widest label.
				if (containerReference.LabelToElementOffset < labelPos.Width)
					containerReference.LabelToElementOffset = labelPos.Width;

				// Row case, for example a 60-wide label and an 80-wide field in a width of 400
				// (140 is not more than 200). The returned width adds all three elements, and the
				// height is the tallest of them; the gap before the warning is not counted in the
				// width.
				if (labelPos.Width + inputTextPos.Width <= available.Width / 2)
				 {//if label and input text element fit completely in a row, print warning to the right instead of making a new one
				
					return new Position(available.X, available.Y, labelPos.Width + inputTextPos.Width + warningPos.Width, Math.Max(Math.Max(labelPos.Height, inputTextPos.Height), warningPos.Height));
				 }
				else
				 {
					// Stacked case: the width covers label and field only, and the height adds the
					// warning plus one gap below the first row.
					return new Position(available.X, available.Y, labelPos.Width + inputTextPos.Width, Math.Max(labelPos.Height, inputTextPos.Height) + warningPos.Height + (int)Math.Ceiling(context.KeySizeResolved));
				 }
			 }
			else
			 {//final Position
				Position labelPos = _labelText.Layout(available, context, final, containerReference);
				// In the final pass the field starts at the shared offset instead of this label's
				// width, and the warning follows the field.
				Position inputTextPos = _concreteInputText.Layout(new Position(available.X + containerReference.LabelToElementOffset, available.Y, available.Width - containerReference.LabelToElementOffset, available.Height), context, final, containerReference);
				Position warningPos = _warningText.Layout(new Position(available.X + containerReference.LabelToElementOffset + inputTextPos.Width + (int)Math.Ceiling(context.KeySizeResolved), available.Y, available.Width - containerReference.LabelToElementOffset - inputTextPos.Width, available.Height), context, final, containerReference);

				// The row-or-stack decision still uses this row's own label width, not the shared
				// offset, so it matches the decision made for the same row in the non-final pass.
				if (labelPos.Width + inputTextPos.Width > available.Width / 2)
				 {
					//arrange elements vertical
					warningPos = _warningText.Layout(new Position(available.X + containerReference.LabelToElementOffset + (int)Math.Ceiling(context.KeySizeResolved), available.Y + Math.Max(labelPos.Height, inputTextPos.Height), available.Width - containerReference.LabelToElementOffset, available.Height - Math.Max(labelPos.Height, inputTextPos.Height)), context, final, containerReference);

					// The stacked final size is measured from the shared offset, and its height
					// formula is the same as in the non-final stacked case.
					return new Position(available.X, available.Y, containerReference.LabelToElementOffset + inputTextPos.Width, Math.Max(labelPos.Height, inputTextPos.Height) + warningPos.Height + (int)Math.Ceiling(context.KeySizeResolved));
				 }

				// Row final size: the offset plus the field and warning widths, with the height of
				// the tallest element.
				return new Position(available.X, available.Y, containerReference.LabelToElementOffset + inputTextPos.Width + warningPos.Width, Math.Max(Math.Max(labelPos.Height, inputTextPos.Height), warningPos.Height));
			 }
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.Source"/>
		public IAbstractElement Source
		 {
			get { return _abstractElement; }
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.MappedElements"/>
		public List<IConcreteElement> MappedElements
		 {
			get { return _mappedElements; }
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.Interfaces.IConcreteElement.EstimatedEffort"/>
		public double EstimatedEffort
		 {
			get
			 {
				// A widget with an "option.0" restriction reports 30 instead of 4. CheckAndInit
				// here accepts such widgets only through target resolution.
				if (_abstractElement.Restrictions.ContainsKey("option.0")) return 30;
				else return 4;
			 }
		 }

		/// <summary>Appends content to the XmlElement</summary>
		/// <param name="element">XmlElement, to which the content is appended</param>
		public void AppendConcreteContent(XmlElement element)
		 {
			// Emits warning, label and field in the order CheckAndInit added them.
			foreach (IConcreteElement child in _mappedElements)
			 {
				child.AppendConcreteContent(element);
			 }
		 }
	 }
 }

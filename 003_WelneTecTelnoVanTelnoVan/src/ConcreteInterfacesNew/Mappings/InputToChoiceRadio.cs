/*
 * Maps an input widget that has enumerated options onto a label followed by a choice element.
 * CheckAndInit requires a non-empty "option.0" restriction, builds the label and then the choice,
 * and accepts by target resolution or by client support. Layout works in two passes that share the
 * container's LabelToElementOffset. The non-final pass lets each row widen that offset to its own
 * label width, and the final pass places the choice at the common offset. For the offset to be
 * complete, the non-final pass must run for every row sharing the container before any final pass.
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
using System.Xml;
using System;
namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
 {
	class InputToChoiceRadio:IMapping
	 {
		/// <summary>Main Context of the application.</summary>
		WelneTec.TelnoVan.TelnoVan.Context.Context _context;

		///<summary>Reference to the Abstract Input Widget</summary>
		IAbstractElement _abstractElement;

		/// <summary>List of possible options.</summary>
		List<UIPInputChoice> _options;

		/// <summary>List of all Elements whichs the Widget maps to.</summary>
		List<IConcreteElement> _mappedElements;

		///Text element for the label.</summary>
		UIPText _labelText;

		///Choice Radio element.</summary>
		UIPInputChoice _choiceRadio;

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.CheckAndInit"/>
		public bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
		 {
			if (!(abstractElement is InputAbstractWidget))
				return false;

			// Both the key and a non-empty value are required. These checks run before any field
			// is set, so a rejection leaves earlier state intact.
			if (!abstractElement.Restrictions.ContainsKey("option.0"))
				return false;

			if (String.IsNullOrEmpty(((Property)abstractElement.Restrictions["option.0"]).Value))
				return false;

			_abstractElement = abstractElement;
			_context = context;
			_mappedElements = new List<IConcreteElement>();

			_labelText = new UIPText();
			_mappedElements.Add(_labelText);
			_labelText.AssignAbstractElement(abstractElement);

			// The label is added before the choice, which fixes their order both in MappedElements
			// and in the emitted content.
			_choiceRadio = new UIPInputChoice();
			_mappedElements.Add(_choiceRadio);
			_choiceRadio.AssignAbstractElement(abstractElement);

			if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.choice");
			 }

			if (SupportMethods.VerifyClientConveniency(context.ClientProperties.SupportedElements, _mappedElements))
				return true;

			return false;
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.Layout"/>
		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		 {
			// In the non-final pass the choice starts right after this label. Example: available
			// is (0, 0, 400, 30) and the label is 100 by 20. The choice is given (100, 0, 300, 30)
			// and measures 150 by 25, so the result is (0, 0, 250, 25).
			if (!final)
			 {
				Position labelPos = _labelText.Layout(available, context, final, containerReference);
				Position radioPos = _choiceRadio.Layout(new Position(available.X + labelPos.Width, available.Y, available.Width - labelPos.Width, available.Height), context, final, containerReference);

				// Only ever raises the shared offset, so after all non-final passes it holds the
				// widest label.
				if (containerReference.LabelToElementOffset < labelPos.Width)
					containerReference.LabelToElementOffset = labelPos.Width;

				return new Position(available.X, available.Y, labelPos.Width + radioPos.Width, Math.Max(labelPos.Height, radioPos.Height));
			 }
			else
			 {
				Position labelPos = _labelText.Layout(available, context, final, containerReference);
				// In the final pass the choice starts at the shared offset rather than at this
				// label's width. With an offset of 120 and the same 150-wide choice, the result is
				// (0, 0, 270, 25).
				Position radioPos = _choiceRadio.Layout(new Position(available.X + containerReference.LabelToElementOffset, available.Y, available.Width - containerReference.LabelToElementOffset, available.Height), context, final, containerReference);

				return new Position(available.X, available.Y, containerReference.LabelToElementOffset + radioPos.Width, Math.Max(labelPos.Height, radioPos.Height));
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
			// Fixed effort of 2.
			get { return 2; }
		 }


		/// <summary>Appends content to the XmlElement</summary>
		/// <param name="element">XmlElement, to which the content is appended</param>
		public void AppendConcreteContent(XmlElement element)
		 {
			foreach (IConcreteElement child in _mappedElements)
			 {
				child.AppendConcreteContent(element);
			 }
		 }
	 }
 }

/*
 * Maps a display widget onto a single text element. CheckAndInit filters by widget type and by
 * restriction names, then creates and binds the text element. It accepts either through target
 * resolution or through a user capacity check followed by a client support check. Layout and
 * AppendConcreteContent work only on the element CheckAndInit creates, so it must succeed first.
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
using System;
using WelneTec.TelnoVan.TelnoVan.Support;
using System.Xml;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
 {
	class DisplayToText:IMapping
	 {
		/// <summary>Main Context of the application.</summary>
		WelneTec.TelnoVan.TelnoVan.Context.Context _context;

		/// <summary>Reference to the AbstractDisplayWidgetGraph in the AOC.</summary>
		IAbstractElement _abstractElement;

		/// <summary>List of all Elements whichs the Widget maps to.</summary>
		List<IConcreteElement> _mappedElements;

		/// <summary>Text element.</summary>
		UIPText _concreteText;

		/// <summary>Text element for the label.</summary>
		UIPText _concreteLabel;

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.CheckAndInit"/>
		public bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
		 {
			if (!(abstractElement is DisplayAbstractWidget))
				return false;

			// Restriction values are cast to Property and their names tested. Any name beginning
			// with "option" rejects the widget before any field is touched.
			foreach (var item in abstractElement.Restrictions.Values)
			 {
				if (((Property)item).Name.StartsWith("option"))
					return false;
			 }

			_abstractElement = abstractElement;
			_context = context;
			_mappedElements = new List<IConcreteElement>();

			// Only this element is placed in the mapped list, so it is the only one that is laid
			// out, checked against the client and emitted.
			_concreteLabel = new UIPText();
			_mappedElements.Add(_concreteLabel);
			_concreteLabel.AssignAbstractElement(abstractElement);

			// With a target restriction, the result of target resolution is returned directly and
			// the capacity check below is skipped.
			if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				return SupportMethods.ResolveTargetMapping(abstractElement, "public.text");
			 }

			// Both the capacity check and the client support check must pass. The capacity check
			// runs first, and a failure there returns without consulting the client.
			if (!SupportMethods.CheckUsersInformationProcessingCapacity(abstractElement, context))
				return false;
			if (SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
				return true;

			return false;
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.Layout"/>
		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		 {
			// The label is laid out once and its size is returned at the available origin. For
			// available (10, 20, 300, 40) and a label measuring 120 by 18, the result is (10, 20,
			// 120, 18).
			Position PosLabel = _concreteLabel.Layout(available, context, final, containerReference);
			return new Position(available.X, available.Y, PosLabel.Width, PosLabel.Height);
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
			// Fixed effort of 3, higher than the 1 reported by the media-still mappings.
			get { return 3; }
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

/*
 * Maps a display-visualisation widget onto one media-still element when its value refers to a JPG,
 * PNG or GIF image. Unlike the plain display mapping, it does no filtering on option names.
 * CheckAndInit stores the context, builds the single-element list, and then resolves either by
 * target or by the extension test plus client support. Layout and AppendConcreteContent forward to
 * that one element, so CheckAndInit must have succeeded first.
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
	class DisplayVisualisationToMediaStill:IMapping
	 {
		/// <summary>Main Context of the application.</summary>
		WelneTec.TelnoVan.TelnoVan.Context.Context _context;

		/// <summary>Reference to the AbstractDisplayWidgetGraph in the AOC.</summary>
		IAbstractElement _abstractElement;

		/// <summary>List of possible options.</summary>
		List<UIPInputChoice> _options;

		/// <summary>List of all Elements whichs the Widget maps to.</summary>
		List<IConcreteElement> _mappedElements;

		/// <summary>Media still element.</summary>
		UIPMediaStill _mediaStill;

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.CheckAndInit"/>
		public bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
		 {
			if (!(abstractElement is DisplayVisualisationAbstractWidget))
				return false;

			_abstractElement = abstractElement;
			_context = context;

			_mappedElements = new List<IConcreteElement>();

			_mediaStill = new UIPMediaStill();
			_mappedElements.Add(_mediaStill);
			_mediaStill.AssignAbstractElement(abstractElement);

			// The value property is read before the target check but only tested afterwards. A
			// targeted widget without a value can therefore still be accepted by target
			// resolution.
			Property valueProperty = (Property)_abstractElement.Properties["value"];

			if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				return SupportMethods.ResolveTargetMapping(abstractElement, "public.media.still");
			 }

			// Without a value property there is no path to test, so the mapping is rejected.
			if (valueProperty == null)
				return false;

			// A key takes precedence over a literal value: the key is first resolved to a path
			// through the model manager. Matching is an ordinal substring test, so "img.gif"
			// passes and "img.GIF" does not.
			if (!string.IsNullOrEmpty(valueProperty.Key))
			 {
				string path = context.ModelManager.ResolveKeyValue(valueProperty.Key);
				if (!path.Contains(".jpg") && !path.Contains(".png") && !path.Contains(".gif"))
					return false;
			 }
			else
			 {
				if (!valueProperty.Value.Contains(".jpg") && !valueProperty.Value.Contains(".png") && !valueProperty.Value.Contains(".gif"))
					return false;
			 }

			// Runs only after the image test passes, so a client refusal rejects an otherwise
			// valid image.
			if (!SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
				return false;

			return true;
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.Layout"/>
		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		 {
			// Size and position come wholly from the media still, in both the non-final and the
			// final pass.
			return _mediaStill.Layout(available, context, final, containerReference);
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
			// Fixed effort of 1, the same as the plain display-to-media-still mapping.
			get { return 1; }
		 }


		/// <summary>Appends content to the XmlElement</summary>
		/// <param name="element">XmlElement, to which the content is appended</param>
		public void AppendConcreteContent(XmlElement element)
		 {
			// Appends each mapped element's content to the given parent in list order.
			foreach (IConcreteElement child in _mappedElements)
			 {
				child.AppendConcreteContent(element);
			 }
		 }

	 }
 }

/*
 * Maps a display widget whose value points to a still image onto a single media-still element.
 * CheckAndInit rejects any widget that is not a DisplayAbstractWidget or that has a property whose
 * name starts with "option". It then builds the one-element list and accepts either through target
 * resolution or through an image-extension test followed by a client support check. Layout,
 * MappedElements and AppendConcreteContent all read the state CheckAndInit sets, so it must run
 * and succeed before they are used.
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
	class DisplayToMediaStill:IMapping
	 {
		/// <summary>Main Context of the application.</summary>
		WelneTec.TelnoVan.TelnoVan.Context.Context _context;

		/// <summary>Reference to the AbstractDisplayWidgetGraph in the AOC.</summary>
		IAbstractElement _abstractElement;

		/// <summary>List of all Elements whichs the Widget maps to.</summary>
		List<IConcreteElement> _mappedElements;

		/// <summary>Media still element.</summary>
		UIPMediaStill _mediaStill;

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.CheckAndInit"/>
		public bool CheckAndInit(IAbstractElement abstractElement, Context.Context context)
		 {
			if (!(abstractElement is DisplayAbstractWidget))
				return false;

			// Scans property names, not restrictions. A name such as "option.0" rejects the widget
			// before any field is assigned, so a failed check leaves earlier state as it was.
			foreach (var item in abstractElement.Properties.Values)
			 {
				if (((Property)item).Name.StartsWith("option"))
					return false;
			 }

			_abstractElement = abstractElement;
			_context = context;
			_mappedElements = new List<IConcreteElement>();

			// The media still is created and bound before the target branch, so a successful
			// target resolution also leaves a usable element in the list.
			_mediaStill = new UIPMediaStill();
			_mappedElements.Add(_mediaStill);
			_mediaStill.AssignAbstractElement(abstractElement);


			// An explicit target restriction skips the extension and client checks; the result of
			// target resolution alone decides the mapping.
			if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				return SupportMethods.ResolveTargetMapping(abstractElement, "public.media.still");
			 }

			if (!abstractElement.Restrictions.ContainsKey("welnetec.target"))
			 {
				Property valueProperty = (Property)_abstractElement.Properties["value"];
				if (valueProperty == null)
					return false;

				// A bound key is resolved to a path through the model manager and that path is
				// tested; without a key the literal value is tested. The test is an ordinal
				// substring match, so "photo.png" passes while "PHOTO.PNG" fails.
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
			 }

			if (SupportMethods.VerifyClientConveniency(_context.ClientProperties.SupportedElements, _mappedElements))
				return true;

			return false;
		 }

		/// <see cref="WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IMapping.Layout"/>
		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		 {
			// Sizing is delegated entirely to the media still, and both layout passes are passed
			// through unchanged.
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
			// Fixed effort of 1, against 3 for the display-to-text mapping.
			get { return 1; }
		 }


		/// <summary>Appends content to the XmlElement</summary>
		/// <param name="element">XmlElement, to which the content is appended</param>
		public void AppendConcreteContent(XmlElement element)
		 {
			// Emits each mapped element into the same parent in list order; here that is only the
			// media still.
			foreach (IConcreteElement child in _mappedElements)
			 {
				child.AppendConcreteContent(element);
			 }
		 }
	 }
 }

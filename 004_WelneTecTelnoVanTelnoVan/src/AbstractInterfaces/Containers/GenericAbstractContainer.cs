/*
 * Abstract container that groups child elements and, like a widget, picks one mapping from its
 * candidates. It is built either from given property and restriction pairs plus a child list, or
 * by walking an XML node. In that walk, element children become widgets through the provider or,
 * failing that, wrapped nested interfaces named by their class attribute, and container children
 * recurse into new containers. ComputeAvailableMappings fills this container's mappings and then
 * each child's, and it must run before AppendConcreteContent, Layout or EstimatedEffort, which
 * read the mapping list. Effort adds the chosen mapping's effort to that of every child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using UIProtocolServer.Utils;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Special;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers
{
	public class GenericAbstractContainer : IAbstractContainer
	{
		/// <summary>
		/// The first constructor keeps the caller's list itself, so later changes the caller makes
		/// to it show here.
		/// </summary>
		private readonly List<IAbstractElement> _elements;
		private AbstractLabel _label;
		private readonly Hashtable _properties;
		private readonly Hashtable _restrictions;
		private List<IMapping> _mappings;
		/// <summary>
		/// Starts at 0, the int default, so the first mapping counts as chosen until set otherwise.
		/// </summary>
		private int _currentMappingIndex;
		private Position _position;

		private AbstractInterface _abstractInterfaceReference;

		/// <summary>
		/// Copies the pairs into new hashtables; a null sequence gives an empty table, and a
		/// duplicate key makes Hashtable.Add throw. Position is not set here and stays null until
		/// assigned.
		/// </summary>
		public GenericAbstractContainer(
			AbstractInterface abstractInterfaceReference,
			IEnumerable<KeyValuePair<string, Property>> properties,
			IEnumerable<KeyValuePair<string, Property>> restrictions,
			AbstractLabel label, 
			List<IAbstractElement> elements)
		{
			_abstractInterfaceReference = abstractInterfaceReference;
			_properties = new Hashtable();
			_restrictions = new Hashtable();

			if(properties != null) foreach (var property in properties)
			{
				_properties.Add(property.Key, property.Value);	
			}

			if(restrictions != null) foreach (var restriction in restrictions)
			{
				_restrictions.Add(restriction.Key, restriction.Value);
			}

			_label = label;
			_elements = elements;
		}

		public GenericAbstractContainer(XmlNode containerRootNode, AbstractInterfaceProvider abstractInterfaceProviderReference, AbstractInterface abstractInterfaceReference)
		{
			_abstractInterfaceReference = abstractInterfaceReference;
			_properties = SupportMethods.GetPropertiesFromXml(containerRootNode);
			// Restrictions come from the restrictions child node, not from the container node.
			XmlNode restrictions = containerRootNode.SelectSingleNode(TelnoVanConsts.XPathRestrictions);
			_restrictions = SupportMethods.GetPropertiesFromXml(restrictions);
			_label = new AbstractLabel(containerRootNode);
			_elements = new List<IAbstractElement>();
			_position = new Position();

			// A NullReferenceException anywhere in the walk is logged and ends it, leaving the
			// children added so far.
			try
			{
				foreach (XmlNode childNode in containerRootNode.ChildNodes)
				{
					if (childNode.Name == "element")
					{
						IAbstractWidget abstractWidget = abstractInterfaceProviderReference.AbstractWidgetProvider.GetAbstractWidget(childNode);

						if (abstractWidget != null)
						{
							// Children are tied to the enclosing abstract interface, not to this
							// container.
							abstractWidget.AbstractInterfaceReference = this._abstractInterfaceReference;
							_elements.Add(abstractWidget);
						}
						else
						{
							// With no widget from the provider, the class attribute is looked up
							// as an abstract interface name; if that also gives nothing, the node
							// is skipped.
							XmlAttribute classAttribute = childNode.Attributes["class"];

							if (classAttribute != null)
							{
								string nestedInterfaceName = classAttribute.Value;
								AbstractInterface nestedInterface = abstractInterfaceProviderReference.GetAbstractInterface(nestedInterfaceName, null);

								if (nestedInterface != null)
								{
									// The nested interface and its wrapper both point back to the
									// enclosing interface.
									nestedInterface.RootInterface = _abstractInterfaceReference;
									NestedInterfaceWrapper nestedAiWrapper = new NestedInterfaceWrapper(nestedInterface);
									nestedAiWrapper.AbstractInterfaceReference = this._abstractInterfaceReference;
									_elements.Add(nestedAiWrapper);
								}
							}
						}
					}

					if (childNode.Name == "container")
					{
						// The recursion passes the same provider and interface reference, so the
						// whole subtree shares one AbstractInterface.
						IAbstractContainer childContainer = new GenericAbstractContainer(childNode, abstractInterfaceProviderReference, _abstractInterfaceReference);
						if (childContainer != null)
						{
							_elements.Add(childContainer);
						}
					}
				}
			}
			catch(NullReferenceException exc)
			{
				Log.WriteException(exc);
			}
		}

		#region Implementation of IAbstractContainer

		public Hashtable Restrictions {
			get {
				return _restrictions;
			}
		}

		/// <summary>All (mappable) elements in this group
		///</summary>
		public List<IAbstractElement> Elements {
			get {
				return this._elements;
			}
		}

		public List<IMapping> Mappings {
			get {
				return _mappings;
			}
		}

		public int CurrentMappingIndex
		{
			get
			{
				return _currentMappingIndex;
			}
			set {
				this._currentMappingIndex = value;
			}
		}

		/// <summary>
		/// Uses the first three letters of Class in upper case, as widgets do.
		/// </summary>
		public ElementStringIdentifier ElementStringIdentifier {
			get {
				return new ElementStringIdentifier(this, Class.Substring(0,3).ToUpper());
			}
		}

		public AbstractInterface AbstractInterfaceReference {
			get {
				return _abstractInterfaceReference;
			}
			set {
				_abstractInterfaceReference = value;
			}
		}

		public Position Position {
			get {
				return _position;
			}
			set {
				_position = value;
			}
		}

		void IAbstractElement.AppendConcreteContent(System.Xml.XmlElement element)
		{
			// Nothing is written when the target element has no owner document or when the index
			// lies outside the list.
			if(element.OwnerDocument != null)
			{
				// Mappings is null until ComputeAvailableMappings has run, so this throws before
				// that call.
				if(_mappings.Count == 0)
				{
					return;
				}
				if(_currentMappingIndex >= 0 && _currentMappingIndex < _mappings.Count)
				{
					IMapping mapping = _mappings[_currentMappingIndex];
					mapping.AppendConcreteContent(element);
				}
			}
		}

		public double EstimatedEffort { 
			get
			{
				double estimatedEffortOfMapping = 0;
				// With no chosen mapping, the lowest effort is used, or 0 when there are no
				// mappings. For example, efforts 3 and 5 give 3.
				if(this.CurrentMappingIndex == -1 || this.Mappings.Count == 0)
				{
					double min = this.Mappings.Count > 0 ? this.Mappings[0].EstimatedEffort : 0;
					foreach (IMapping mapping in this.Mappings)
					{
						if(mapping.EstimatedEffort < min)
						{
							min = mapping.EstimatedEffort;
						}
					}
					estimatedEffortOfMapping = min;
				}else
				{
					estimatedEffortOfMapping = Mappings[CurrentMappingIndex].EstimatedEffort;
				}
				// Child efforts are added on top, recursively through nested containers: an own
				// effort of 3 with children of 2 and 4 gives 9.
				foreach (IAbstractElement element in Elements)
				{
					estimatedEffortOfMapping += element.EstimatedEffort;
				}
				return estimatedEffortOfMapping;
			}
		}

		public void ComputeAvailableMappings(MappingsProvider mappingsProvider)
		{
			// Child containers recurse the same way, so one call on the top container reaches each
			// container below it.
			_mappings = mappingsProvider.GetAvailableMappings(this);
			foreach (IAbstractElement element in _elements)
			{
				element.ComputeAvailableMappings(mappingsProvider);
			}
		}
		#endregion

		#region Implementation of ILayoutable

		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		{
			// A final layout first runs a non-final pass with the same inputs and discards its
			// result, then lays out again with final set.
			if (final)
			{
				this.Layout(available, context, false, containerReference);
			}
			if(CurrentMappingIndex >= 0 && _mappings.Count > CurrentMappingIndex)
			{
				return _mappings[CurrentMappingIndex].Layout(available, context, final, containerReference);
			}else
			{
				// Without a usable mapping, the result is a zero-size position at the available
				// origin; neither branch updates _position.
				return new Position(available.X, available.Y, 0, 0);
			}
		}
		#endregion

		#region Implementation of IAbstractElement

		public AbstractLabel Label
		{
			get
			{
				return _label;
			}
			set
			{
				_label = value;
			}
		}

		public double Importance {
			get {
				try
				{
					// Parsed with en-US number format; a parse failure or any other exception is
					// logged, and 1.0 is returned.
					if(_restrictions.Contains(TelnoVanConsts.RestrictionImportance))
					{
						return double.Parse(((Property) _restrictions[TelnoVanConsts.RestrictionImportance]).Value,
											NumberFormatInfo.GetInstance(CultureInfo.GetCultureInfo("en-US")));
					}
				}
				catch(Exception exc)
				{
					Log.WriteException(exc);
				}
				return 1.0;
			}
		}

		public string Class {
			get {
				return "public.container";
			}
		}

		public Hashtable Properties {
			get {
				return _properties;
			}
		}
		#endregion

		public override string ToString()
		{
			// AbstractLabel has no ToString override, so the label adds its type name, or nothing
			// when Label is null.
			string result = "GenericAbstractContainer:";
			result += Label;
			return result;
		}
	}
}

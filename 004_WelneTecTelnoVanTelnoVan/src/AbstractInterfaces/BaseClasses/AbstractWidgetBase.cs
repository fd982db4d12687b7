/*
 * Base for abstract widgets: Initialize fills the property, behavior and restriction tables and
 * the label from a widget's XML node, and a subclass supplies Class and computes the candidate
 * mappings. CurrentMappingIndex picks one mapping, and EstimatedEffort, AppendConcreteContent and
 * Layout all read that mapping. Initialize must run before Properties, Restrictions or Importance
 * are of use, because the tables are null until then. Mappings must be set before effort, content
 * or layout are asked for.
 */
using System.Collections;
using System.Globalization;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using System.Collections.Generic;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.BaseClasses
{
	public abstract class AbstractWidgetBase : IAbstractWidget {
		private Hashtable _properties;
		private Hashtable _behaviors;
		private Hashtable _restrictions;
		private AbstractLabel _abstractLabel;
		private List<IMapping> _mappings;
		/// <summary>
		/// Starts at 0, the int default, so the first mapping counts as chosen until a caller sets
		/// another index or -1.
		/// </summary>
		private int _currentMappingIndex;
		private Position _position;
		private AbstractInterface _abstractInterfaceReference;

		#region Implementation of IAbstractWidget

		public abstract string Class {
			get;
		}

		public abstract void ComputeAvailableMappings(MappingsProvider mappingsProvider);

		public Hashtable Restrictions
		{
			get { return _restrictions; } set { _restrictions = value; }
		}

		public void Initialize(XmlNode widgetNode)
		{
			_properties = SupportMethods.GetPropertiesFromXml(widgetNode);
			_behaviors = SupportMethods.GetBehaviorsFromXml(widgetNode);
			// Restrictions come from the child node named restrictions, not from the widget node
			// itself.
			_restrictions = SupportMethods.GetPropertiesFromXml(widgetNode.SelectSingleNode(TelnoVanConsts.XPathRestrictions));
			_abstractLabel = new AbstractLabel(widgetNode);
			_position = new Position();
		}

		public double EstimatedEffort
		{
			get
			{
				// With no chosen mapping, this returns the lowest effort of the mappings, or 0 when
				// there are none. Mappings must not be null.
				if(CurrentMappingIndex == -1 || Mappings.Count == 0)
				{
					// For example, efforts 4, 2 and 7 give 2, with the first mapping seeding the
					// minimum.
					double lowestEffort = Mappings.Count > 0 ? Mappings[0].EstimatedEffort : 0;
					foreach (IMapping map in Mappings)
					{
						if(map.EstimatedEffort < lowestEffort)
						{
							lowestEffort = map.EstimatedEffort;
						}
					}
					return lowestEffort;
				}
				// Any index other than -1 must lie inside Mappings, or the list indexer throws.
				return Mappings[CurrentMappingIndex].EstimatedEffort;
			}
		}

		public AbstractLabel Label
		{
			get
			{
				return _abstractLabel;
			}
			set
			{
				_abstractLabel = value;
			}
		}
		
		public double Importance {
			get {
				try
				{
					// The value is parsed with en-US number format, so 0.5 reads the same under
					// any current culture. A parse failure, or a null restriction table, is logged
					// and falls through to 1.0.
					if(_restrictions.Contains(TelnoVanConsts.RestrictionImportance))
					{
						return double.Parse(((Property) _restrictions[TelnoVanConsts.RestrictionImportance]).Value,
											NumberFormatInfo.GetInstance(CultureInfo.GetCultureInfo("en-US")));
					}
				}
				catch(System.Exception exc)
				{
					Log.WriteException(exc);
				}
				return 1.0; // elements are considered to be equaly important, when not specified otherwise
			}
		}

		public Hashtable Properties {
			get {
				return this._properties;
			} 
		}

		public List<IMapping> Mappings {
			get {
				return _mappings;
			}
			set {
				_mappings = value;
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

		public ElementStringIdentifier ElementStringIdentifier {
			get {
				// Class must have at least three characters; for public.trigger the code is PUB.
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
			// An index of -1 or an empty list appends nothing.
			if(CurrentMappingIndex >= 0 && _mappings.Count > 0)
			{
				IMapping mapping = _mappings[CurrentMappingIndex];
				mapping.AppendConcreteContent(element);
			}
		}
		#endregion

		#region Implementation of ILayoutable

		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		{
			// Without a usable mapping, the last stored position is returned unchanged; with one,
			// the mapping's result is stored and returned.
			if (CurrentMappingIndex >= 0 && _mappings.Count > 0 && CurrentMappingIndex < _mappings.Count)
			{
				IMapping mapping = _mappings[CurrentMappingIndex];
				_position = mapping.Layout(available, context, final, containerReference);
			}
			return _position;
		}
		#endregion

		#region Implementation of IAbstractWidget

		public Hashtable Behaviors {
			get {
				return _behaviors;
			}
			set {
				_behaviors = value;
			}
		}

		#endregion
	}
}

/*
 * Holds an element's label: the title, icon, color and description properties picked from a
 * property set, plus a table of label properties. The set comes from a dictionary, from a widget's
 * own properties, or from the label child of an XML node. A missing key leaves that part null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.BaseClasses;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Support;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels
{
	public class AbstractLabel
	{
		private readonly Property _textProperty;
		private readonly Property _iconProperty;
		private readonly Property _longDescriptionProperty;
		private readonly Property _colorProperty;
		private readonly Hashtable _labelProperties;

		/// <summary>
		/// A null dictionary throws at the first ContainsKey. A non-null one is copied whole into
		/// the table, so keys beyond the four parts stay reachable through Properties.
		/// </summary>
		public AbstractLabel(Dictionary<string, Property> labelProperties)
		{
			_labelProperties = new Hashtable();
			if (labelProperties.ContainsKey(TelnoVanConsts.PropertyNameTitle))
			{
				_textProperty = labelProperties[TelnoVanConsts.PropertyNameTitle];
			}
			if (labelProperties.ContainsKey(TelnoVanConsts.PropertyNameIcon))
			{
				_iconProperty = labelProperties[TelnoVanConsts.PropertyNameIcon];
			}
			if (labelProperties.ContainsKey(TelnoVanConsts.PropertyNameColor))
			{
				_colorProperty = labelProperties[TelnoVanConsts.PropertyNameColor];
			}
			if (labelProperties.ContainsKey(TelnoVanConsts.PropertyNameDescription))
			{
				_longDescriptionProperty = labelProperties[TelnoVanConsts.PropertyNameDescription];
			}

			//now create the complete Hashtable for general access
			foreach (var pair in labelProperties)
			{
				_labelProperties.Add(pair.Key, pair.Value);
			}
		}

		public AbstractLabel(AbstractWidgetBase abstractWidgetBaseReference)
		{
			_labelProperties = new Hashtable();
			// Reads the widget's own Properties, which Initialize must already have filled; the
			// Hashtable indexer gives null for absent keys, and the label table is left empty.
			_textProperty = (Property) abstractWidgetBaseReference.Properties[TelnoVanConsts.PropertyNameTitle];
			_iconProperty = (Property)abstractWidgetBaseReference.Properties[TelnoVanConsts.PropertyNameIcon];
			_colorProperty = (Property)abstractWidgetBaseReference.Properties[TelnoVanConsts.PropertyNameColor];
			_longDescriptionProperty = (Property)abstractWidgetBaseReference.Properties[TelnoVanConsts.PropertyNameDescription];
		}

		public AbstractLabel(XmlNode elementOrContainerNode)
		{
			// Only the direct child named label is read; the four parts are cast from its table,
			// where a missing key gives null.
			_labelProperties = SupportMethods.GetPropertiesFromXml(elementOrContainerNode.SelectSingleNode("label"));
			_textProperty = (Property) _labelProperties[TelnoVanConsts.PropertyNameTitle];
			_iconProperty = (Property)_labelProperties[TelnoVanConsts.PropertyNameIcon];
			_colorProperty = (Property)_labelProperties[TelnoVanConsts.PropertyNameColor];
			_longDescriptionProperty = (Property)_labelProperties[TelnoVanConsts.PropertyNameDescription];
		}

		public Property Text {
			get {
				return _textProperty;
			}
		}

		public Property Icon {
			get {
				return _iconProperty;
			}
		}

		public Property LongDescription {
			get {
				return _longDescriptionProperty;
			}
		}

		public Property Color {
			get {
				return _colorProperty;
			}
		}

		public Hashtable Properties {
			get {
				return _labelProperties;
			}
		}
	}
}

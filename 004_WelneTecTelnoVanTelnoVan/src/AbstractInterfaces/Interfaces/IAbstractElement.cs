/*
 * Node contract for the abstract interface tree: a class name, property and restriction tables, a
 * label, an importance weight, and candidate mappings to concrete elements, one of which is chosen
 * by index. In the shown implementations, effort, layout and AppendConcreteContent all go through
 * the chosen mapping. AbstractInterfaceReference ties each node to the interface that holds it.
 */
using System.Collections;
using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.TelnoVan;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces
{
	/// <summary>
	/// Common contract for abstract widgets, containers and nested interfaces. Mappings stays null
	/// until ComputeAvailableMappings runs. CurrentMappingIndex -1 means no mapping is chosen.
	/// </summary>
	public interface IAbstractElement : ILayoutable
	{
        string Class
		{
			get;
		}

		Hashtable Properties
		{
			get;
		}

        Hashtable Restrictions
		{
			get;
		}

		Position Position
		{
			get;
			set;
		}

		void ComputeAvailableMappings(MappingsProvider mappingsProvider);
		void AppendConcreteContent(System.Xml.XmlElement element);

		double EstimatedEffort {
			get;
		}

        AbstractLabel Label
		{
			get;
		}

		double Importance {
			get;
		}

		List<IMapping> Mappings {
			get;
		}

		int CurrentMappingIndex
		{
			get;
			set;
		}

		ElementStringIdentifier ElementStringIdentifier
		{
			get;
		}

		AbstractInterface AbstractInterfaceReference
		{
			get;
			set;
		}
	}
}

/*
 * Abstract element that also carries a behavior table and can be filled from an XML node by
 * Initialize.
 */
using System.Collections;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces
{
	public interface IAbstractWidget : IAbstractElement, ILayoutable
	{
        Hashtable Behaviors {
		    get;
		}

		void Initialize(XmlNode widgetNode);
	}
}

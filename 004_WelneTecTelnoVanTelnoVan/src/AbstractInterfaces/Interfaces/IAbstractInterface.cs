/*
 * Contract for a whole abstract interface: its class, properties and position, mapping
 * computation, and the root container holding its element tree.
 */
using System.Collections;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces
{
	public interface IAbstractInterface
	{
        string Class
		{
			get;
		}

		Hashtable Properties
		{
			get;
		}

        Position Position
		{
			get;
			set;
		}

        void ComputeAvailableMappings(MappingsProvider mappingsProvider);

        IAbstractContainer RootContainer
        {
            get;
        }
    }
}

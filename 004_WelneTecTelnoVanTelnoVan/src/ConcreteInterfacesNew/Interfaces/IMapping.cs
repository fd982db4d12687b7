using System.Collections.Generic;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces
{
	/// <summary>
	/// One way of realizing an abstract element with concrete elements, with its own effort and
	/// layout.
	/// </summary>
	public interface IMapping : ILayoutable
	{
		/// <summary>Checks whether this mapping is compatible with context
		/// and initialize part of the mapping.
		/// </summary>
		/// <returns>false if this mapping is incompatible with context</returns>
		bool CheckAndInit(IAbstractElement abstractElement,Context.Context context);

		IAbstractElement Source {
			get;
		}
		
		List<IConcreteElement> MappedElements {
			get;
		}

		double EstimatedEffort { get; }
		
		/// <summary>This method will append corresponding concrete attributes to the element
		/// represented by element parameter - either by appended child nodes or an attribute</summary>
		void AppendConcreteContent(XmlElement element);
	}
}

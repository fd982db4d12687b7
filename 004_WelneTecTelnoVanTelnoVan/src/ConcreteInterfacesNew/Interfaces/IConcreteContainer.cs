using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces
{
	/// <summary>A widget/container that completely implements the use case scenario represented by an abstract widget instance.
	/// </summary>
	public interface IConcreteContainer : IConcreteElement, ILayoutable
	{
		List<IConcreteElement> Elements
		{
			get;
		}

		/// <summary>
		/// Distance between a label and its element inside the container.
		/// </summary>
		int LabelToElementOffset { get;set;}
	}
}

using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces
{
	/// <summary>A concrete element that is a single widget, not a container.
	/// </summary>
	public interface IConcreteWidget : IConcreteElement
	{
	}
}

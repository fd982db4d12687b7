using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.Interfaces
{
	/// <summary>
	/// Implementations return the position actually used, within the available area.
	/// </summary>
	public interface ILayoutable
	{
		/// <summary>Layout a widget or container
		/// </summary>
		/// <param name="available">Size of regarded "panel" into which current element should fit</param>
		/// <param name="context">Context of generation - basically all the "global components".</param>
		/// <param name="final">Whether to keep the layout as final for this stage.</param>
		/// <param name="containerReference">Reference of element containing thisoneholder. </param>
		Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference);
	}
}

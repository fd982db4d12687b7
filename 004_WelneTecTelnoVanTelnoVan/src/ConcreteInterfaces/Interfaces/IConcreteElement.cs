using System.Collections;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces
{
	/// <summary>Interface for all concrete elements.
	/// </summary>
	public interface IConcreteElement : ILayoutable
	{
		/// <summary>Fully qualified name of the stimulus-related-class which is generaly described
		/// as something like "this is a button and this can be used to send stimulus to the server...".
		/// </summary>
		string Class
		{
			get;
		}

        Position Position
		{
			get;
			set;
		}

		/// <summary>Contains all UIP properties that where assigned to this widget thru the script
		/// </summary>
		Hashtable Properties
		{
			get;
		}

		/// <summary>Add xml nodes representing the element itself and its properties to the given element.
		/// </summary>
		void AppendConcreteContent(System.Xml.XmlElement element);

		/// <summary>Tests whether this element is capable of implementing the functionality assigned
		/// to the specified element
		/// </summary>
		/// <param name="abstractElement">Abstract element mapped by this concrete element</param>
		/// <returns></returns>
		bool CompliesToAbstractElement(
			IAbstractElement abstractElement);

		/// <summary>Assigns given abstract element to this concrete element
		/// </summary>
		/// <param name="abstractElement">Abstract element to assign</param>
		void AssignAbstractElement(
			IAbstractElement abstractElement);
	}
}

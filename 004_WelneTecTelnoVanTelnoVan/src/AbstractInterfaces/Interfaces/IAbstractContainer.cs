/*
 * Abstract element that also holds an ordered list of child elements.
 */
using System.Collections.Generic;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces
{
	public interface IAbstractContainer : IAbstractElement
	{
		List<IAbstractElement> Elements { get; }
	}
}

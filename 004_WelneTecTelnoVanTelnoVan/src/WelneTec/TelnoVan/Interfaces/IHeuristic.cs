using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;

namespace WelneTec.TelnoVan.Interfaces
{
	/// <summary>
	/// Scores and rewrites abstract interfaces. CheckAndInit reports whether the heuristic applies
	/// in the given context.
	/// </summary>
	public interface IHeuristic
	{
		bool CheckAndInit(Context context);
		double EstimatedEffort(List<IAbstractElement> mappingVector);

		/// <summary>Transforms this <see cref="IAbstractInterface"/> accorting to this heuristic.
		/// </summary>
		/// <param name="input">Input <see cref="IAbstractInterface"/> - this method will not change the original <see cref="IAbstractInterface"/> </param>
		/// <returns>new Transformed <see cref="IAbstractInterface"/> </returns>
		IAbstractInterface TransformAUI(IAbstractInterface input);
	}
}

/*
 * Heuristic that accepts any context, keeps it in _context, and rates every mapping vector at the
 * same fixed effort.
 */
using System.Collections.Generic;
using WelneTec.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;

namespace WelneTec.Mappings.Heuristics
{
    class InternalConsistenceHeuristic : IHeuristic
    {
        private Context _context;
        public bool CheckAndInit(Context context)
        {
            _context = context;
            return true;
        }
        /// <summary>
        /// The vector is never read, so an empty or null list also gives 1.0.
        /// </summary>
        public double EstimatedEffort(System.Collections.Generic.List<IAbstractElement> mappingVector)
        {
            return 1.0;
        }
        public WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractInterface TransformAUI(WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces.IAbstractInterface input)
        {
            return null;
        }
    }
}

/*
 * Snapshots each element's current mapping index in enumeration order and later writes those
 * indices back by position, so a search can restore or reapply an assignment.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;

namespace WelneTec.TelnoVan.TelnoVan.Optimization
{
    internal class MappingVector
    {
        readonly List<int> _mappingIndices;

        public MappingVector(IEnumerable<IAbstractElement> mappingsGenome)
        {
            _mappingIndices = new List<int>();
            foreach (IAbstractElement element in mappingsGenome)
            {
                _mappingIndices.Add(element.CurrentMappingIndex);
            }
        }

        /// <summary>
        /// Writes snapshot index i onto list item i, so the list must hold at least as many
        /// elements as the snapshot, in the same order.
        /// </summary>
        public void AssignMappings(List<IAbstractElement> mappingsGenome)
        {
            for (var i = 0; i < _mappingIndices.Count; i++)
            {
                mappingsGenome[i].CurrentMappingIndex = _mappingIndices[i];
            }
        }
    }
}

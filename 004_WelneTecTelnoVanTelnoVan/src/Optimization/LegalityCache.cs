/*
 * Remembers legality verdicts for mapping assignments, keyed by a string built from each element's
 * current mapping index, so a caller can look up True, False or Unknown before computing a verdict
 * and store it afterwards with CacheResult.
 */
using System.Collections;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;

namespace WelneTec.TelnoVan.TelnoVan.Optimization
{
    class LegalityCache
    {
        /// <summary>
        /// Maps each genome string to a boxed bool verdict.
        /// </summary>
        private Hashtable _results;

        public LegalityCache()
        {
            _results = new Hashtable();
        }

        public LegalityCacheResult GetResult(List<IAbstractElement> variables, Context.Context context)
        {
            string genome = ConvertVariablesToGenome(variables);
            if (_results.ContainsKey(genome))
            {
                bool result = (bool)_results[genome];
                if (result)
                {
                    return LegalityCacheResult.True;
                }
                else
                {
                    return LegalityCacheResult.False;
                }
            }
            return LegalityCacheResult.Unknown;
        }

        public void CacheResult(List<IAbstractElement> variables, Context.Context context, bool result)
        {
            string genome = ConvertVariablesToGenome(variables);
            _results[genome] = result;
        }

        /// <summary>
        /// Encodes each index as the character with code 65 plus the index, so indices 0, 2, 1 give
        /// "ACB"; the key follows list order, and equal indices in the same order share one entry.
        /// </summary>
        private static string ConvertVariablesToGenome(List<IAbstractElement> variables)
        {
            string genome = "";
            foreach (IAbstractElement element in variables)
            {
                
                genome += ((char)(65 + element.CurrentMappingIndex)).ToString();
            }
            return genome;
        }
    }   
}

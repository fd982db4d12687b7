/*
 * Chooses one mapping per abstract element of an interface so that the laid-out root fits the
 * client's available space at the lowest estimated cost. Optimize flattens the element tree into a
 * list, gives each element its cheapest mapping on its own, and lays the result out; only if that
 * layout is too large does it start a branch-and-bound search. The search changes each element's
 * CurrentMappingIndex in place, with -1 marking an unassigned element. It keeps the best complete
 * legal assignment in _bestRendition and _bestCost, and Optimize copies it back onto the elements
 * at the end.
 */
using System;
using System.Collections.Generic;

using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Special;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.Interfaces;


namespace WelneTec.TelnoVan.TelnoVan.Optimization
{
    public class Optimizer
    {
        /// <summary>
        /// Bound for pruning: any branch whose estimate is not below it is dropped.
        /// </summary>
        double _bestCost = Double.PositiveInfinity;
        List<IAbstractElement> _mappingsGenome;
        MappingVector _bestRendition;
        /// <summary>
        /// Static, so the printed iteration count keeps running across all instances and calls.
        /// </summary>
        static int Counter;
        List<IHeuristic> _heuristics;

        public Optimizer()
        {

        }

        public void Optimize(AbstractInterface aui, Context.Context context, List<IHeuristic> heuristics)
        {
            _heuristics = heuristics;
            _mappingsGenome = new List<IAbstractElement>();
            // List order matters: for an ordinary root container the root comes first, and both
            // cost and legality read variables[0].
            InitMappingSets(aui.RootContainer, _mappingsGenome);
            AssignLocallyOptimalMappings();
            // Fit test for the greedy choice, laid out from origin (15, 30); the search's own test
            // in Legal starts at (0, 0).
            Position availableSpace = new Position(15, 30, context.ClientProperties.AvailableWidth,
                                                                context.ClientProperties.AvailableHeight);
            Position realSpace = aui.SimpleLayout(availableSpace, context, false);
            // The search runs only when the layout exceeds the available area in height or in
            // width.
            if (availableSpace < realSpace)
            {
                // The best cost and rendition are reset because the instance may be reused across
                // calls.
                _bestCost = Double.PositiveInfinity;
                _bestRendition = null;
                // Elements with a single choice are fixed at index 0; those with more become -1,
                // so the search branches only on them.
                PrepareUnassignedMappings();
                try
                {
                    Console.WriteLine(string.Format("Possible combinations: {0}", GetNumberOfCombinations()));
                    OptimumSearch(_mappingsGenome, context);
                    // If no complete legal assignment was found, _bestRendition is still null, and
                    // the exception from this call is logged by the catch below.
                    _bestRendition.AssignMappings(_mappingsGenome);
                }
                catch (Exception ex)
                {
                    UIProtocolServer.Utils.Log.WriteException(ex);
                }
            }
            // Printed whether or not a search ran, for whatever assignment the elements now hold.
            Console.WriteLine(string.Format("Optimum cost: {0}", EstimatedSolutionCost(_mappingsGenome)));
        }

        /// <summary>
        /// Product of the mapping counts: elements with 2, 3 and 4 mappings give 24, and an element
        /// with no mappings makes the result 0.
        /// </summary>
        private int GetNumberOfCombinations()
        {
            int numberOfCombinations = 1;
            foreach (IAbstractElement element in _mappingsGenome)
            {
                numberOfCombinations *= element.Mappings.Count;
            }
            return numberOfCombinations;
        }

        private void PrepareUnassignedMappings()
        {
            foreach (IAbstractElement element in _mappingsGenome)
            {
                if (element.Mappings.Count > 1)
                {
                    element.CurrentMappingIndex = -1;
                }
                else
                {
                    element.CurrentMappingIndex = 0;
                }
            }
        }

        /// <summary>
        /// Depth-first branch and bound: reject an illegal complete assignment, prune when the
        /// estimate is not better than the best so far, record a complete assignment, and otherwise
        /// branch on the first unassigned element.
        /// </summary>
        private void OptimumSearch(List<IAbstractElement> variables, Context.Context context)
        {
            Console.WriteLine("Os iter: " + Counter++);
            if (!PropagateConstraints(variables, context))
                    return;

            // The estimate is also taken on partial assignments, while some entries are still -1.
            double cost = EstimatedSolutionCost(variables);
            if (cost >= _bestCost)
                return;

            if (CompleteAssignment(variables))
            {
                _bestRendition = new MappingVector(variables);
                _bestCost = EstimatedSolutionCost(variables);
                return;
            }

            IAbstractElement unassignedElement = SelectUnassignedElement(variables);
            foreach (IMapping mapping in OrderValues(unassignedElement))
            {
                SetValue(unassignedElement, mapping);
                // The snapshot is taken after this element is set, so restoring it after the
                // recursive call undoes only the deeper elements' changes before the next mapping
                // is tried.
                MappingVector saveRendition = new MappingVector(variables);
                      
                OptimumSearch(variables, context);
                saveRendition.AssignMappings(variables);
            }

           
        }

        /// <summary>
        /// Only a complete assignment is checked; a partial one always passes.
        /// </summary>
        private bool PropagateConstraints(List<IAbstractElement> variables, Context.Context context)
        {
            if (CompleteAssignment(variables))
            {
                if (!Legal(variables, context))
                {
                    return false;
                }
            }
            return true;
        }

        private bool Legal(List<IAbstractElement> variables, Context.Context context)
        {
            Position availableSpace = new Position(0, 0, context.ClientProperties.AvailableWidth,
                                                                context.ClientProperties.AvailableHeight);
            // Lays out the first list entry, taken as the root, from origin (0, 0).
            Position realSpace = variables[0].Layout(availableSpace, context, false, null);
            
            bool result = true;
            if (availableSpace < realSpace)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Root effort times each heuristic's factor: root effort 10 with factors 1.5 and 2 gives
        /// 30, and with no heuristics the result is the root effort alone.
        /// </summary>
        private double EstimatedSolutionCost(List<IAbstractElement> variables)
        {
            double costValue = variables[0].EstimatedEffort;
            foreach (IHeuristic heuristic in _heuristics)
            {
                costValue *= heuristic.EstimatedEffort(variables);
            }
            return costValue;
        }


        

        /// <summary>
        /// Matches by reference; a mapping that is not in the element's list yields index -1 and
        /// leaves the element unassigned.
        /// </summary>
        private static void SetValue(IAbstractElement unassignedElement, IMapping mapping)
        {
            int index = -1, j = 0;
            foreach (IMapping candidate in unassignedElement.Mappings)
            {
                if (candidate == mapping)
                {
                    index = j;
                    break;
                }
                j++;
            }
            
            unassignedElement.CurrentMappingIndex = index;
        }

        /// <summary>
        /// Mappings are tried in their list order.
        /// </summary>
        private IEnumerable<IMapping> OrderValues(IAbstractElement element)
        {
            return element.Mappings;
        }

        /// <summary>
        /// Returns null when no element is -1; OptimumSearch calls it only after CompleteAssignment
        /// returned false, so one exists.
        /// </summary>
        private static IAbstractElement SelectUnassignedElement(List<IAbstractElement> variables)
        {
            foreach (IAbstractElement element in variables)
            {
                if (element.CurrentMappingIndex == -1)
                {
                    return element;
                }
            }
            return null;
        }

        private static bool CompleteAssignment(List<IAbstractElement> variables)
        {
            foreach (IAbstractElement element in variables)
            {
                if (element.CurrentMappingIndex == -1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Pre-order walk: a NestedInterfaceWrapper is not added itself but is replaced by its
        /// nested interface's root container, followed by that container's elements.
        /// </summary>
        private static void InitMappingSets(IAbstractElement abstractElement, List<IAbstractElement> mappingsGenome)
        {
            if (!(abstractElement is NestedInterfaceWrapper))
            {
                mappingsGenome.Add(abstractElement);
            }
            if (abstractElement is IAbstractContainer)
            {
                foreach (IAbstractElement childElement in ((IAbstractContainer)abstractElement).Elements)
                {
                    InitMappingSets(childElement, mappingsGenome);
                }
            }
            if (abstractElement is NestedInterfaceWrapper)
            {
                mappingsGenome.Add(((NestedInterfaceWrapper) abstractElement).NestedInterface.RootContainer);
                foreach (IAbstractElement childElement in ((NestedInterfaceWrapper)abstractElement).NestedInterface.RootContainer.Elements)
                {
                    InitMappingSets(childElement, mappingsGenome);
                }
            }
        }

        /// <summary>
        /// Picks each element's lowest-effort mapping, and the strict &lt; keeps the first one on
        /// ties, so efforts 5, 3, 3 give index 1; elements without mappings get -1.
        /// </summary>
        private void AssignLocallyOptimalMappings()
        {
            foreach (IAbstractElement element in _mappingsGenome)
            {
                if (element.Mappings.Count > 0)
                {
                    IMapping minimal = element.Mappings[0];
                    int optimumElementIndex = 0, index = 0;
                    foreach (IMapping mapping in element.Mappings)
                    {
                        if (mapping.EstimatedEffort < minimal.EstimatedEffort)
                        {
                            minimal = mapping;
                            optimumElementIndex = index;
                        }
                        index++;
                    }
                    element.CurrentMappingIndex = optimumElementIndex;
                }
                else
                {
                    element.CurrentMappingIndex = -1;
                }
            }
        }





    }
}

/*
 * Builds a concrete user interface for a requested class. GetInterface first keeps the heuristics
 * that accept the context and asks the referenced TelnoVan's AbstractInterfaceProvider for a
 * matching abstract interface. That interface then computes its mappings through a
 * MappingsProvider bound to this builder. Finally it is optimized and laid out twice, and its
 * concrete interface is returned. The available space is written into the context's client
 * properties, so each successful call changes the context it is given.
 */
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Optimization;
using WelneTec.TelnoVan.TelnoVan.Support;
using UIProtocolServer.Core.Common;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces
{
    public class ConcreteInterfaceBuilder
    {
        private readonly TelnoVan _telnovanReference;
        private readonly Optimizer _optimizer;
        /// <summary>
        /// One Optimizer is created per builder and reused by every GetInterface call.
        /// </summary>
        public ConcreteInterfaceBuilder(TelnoVan telnovanReference)
        {
            _telnovanReference = telnovanReference;
            _optimizer = new Optimizer();
        }

        public TelnoVan TelnovanReference
        {
            get { return _telnovanReference; }
        }

        /// <summary>
        /// Passing no available space means the whole client screen, taken from ScreenWidth and
        /// ScreenHeight.
        /// </summary>
        public Interface GetInterface(string @class, Context.Context context)
        {
            return GetInterface(@class, context, null);
        }

        public Interface GetInterface(string @class, Context.Context context, Position availableSpace)
        {
            AbstractInterface abstractInterface;

            ConcreteInterfacesNew.Elements.MappingsProvider mappingsProvider = new ConcreteInterfacesNew.Elements.MappingsProvider(this, context);

            List<WelneTec.TelnoVan.Interfaces.IHeuristic> heuristicsToProcess = Support.HeuristicProvider.GetAllHeuristics();
            List<WelneTec.TelnoVan.Interfaces.IHeuristic> heuristicsToConsider = new List<WelneTec.TelnoVan.Interfaces.IHeuristic>();
            // CheckAndInit runs on every registered heuristic, even on those it rejects; only the
            // accepted ones reach the provider and the optimizer.
            foreach (WelneTec.TelnoVan.Interfaces.IHeuristic heuristic in heuristicsToProcess)
            {
                if (heuristic.CheckAndInit(context))
                {
                    heuristicsToConsider.Add(heuristic);
                }
            }
            abstractInterface = _telnovanReference.AbstractInterfaceProvider.GetAbstractInterface(@class,
                heuristicsToConsider);
            // When no abstract interface exists for the class, null comes back before any mapping,
            // context change or layout happens.
            if (abstractInterface == null)
                return null;

            abstractInterface.ComputeAvailableMappings(mappingsProvider);
            if (availableSpace == null)
                availableSpace = new Position(0,0,context.ClientProperties.ScreenWidth, context.ClientProperties.ScreenHeight);
            // Only width and height are used: for availableSpace (50, 80, 300, 400) the context
            // gets 300 by 400, and both layout passes start at (0, 0, 300, 400).
            context.ClientProperties.AvailableWidth = availableSpace.Width;
            context.ClientProperties.AvailableHeight = availableSpace.Height;

           
            _optimizer.Optimize(abstractInterface, context, heuristicsToConsider);
            // Layout runs first with final false, then with final true over the same rectangle;
            // the concrete interface is taken only after the final pass.
            abstractInterface.SimpleLayout(new Position(0, 0, availableSpace.Width, availableSpace.Height), context, false);
            abstractInterface.SimpleLayout(new Position(0, 0, availableSpace.Width, availableSpace.Height), context, true);
            return abstractInterface.GetConcreteInterface();



        }

    }
}

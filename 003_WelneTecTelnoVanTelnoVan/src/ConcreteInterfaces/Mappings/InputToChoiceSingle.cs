/*
 * Decides whether an input widget can be shown as a label plus a single-selection choice, then
 * lays out and serializes the two. CheckAndInit has to run first, since it creates both elements
 * and the mapped list that the other members read. Acceptance needs either a resolved target, or a
 * non-empty first option together with client support. Layout works in two passes: a measuring
 * pass records the widest label in the container, and a final pass aligns the choice at that
 * shared offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Xml;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings
{
    class InputToChoiceSingle : IMapping
    {
        private Context.Context _context;
        private IAbstractElement _abstractElement;
        private List<UIPInputChoice> _options;
        private List<IConcreteElement> _mappedElements;
        private UIPText _labelText;

        private UIPInputChoiceSingle _choiceSingle;

        #region IMapping Members

        public bool CheckAndInit(AbstractInterfaces.Interfaces.IAbstractElement abstractElement, Context.Context context)
        {

            // Declines anything other than an input widget before storing state.
            if (!(abstractElement is InputAbstractWidget))
                return false;

            _abstractElement = abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            _labelText = new UIPText();
            _mappedElements.Add(_labelText);
            _labelText.AssignAbstractElement(abstractElement);


            _choiceSingle = new UIPInputChoiceSingle();
            _mappedElements.Add(_choiceSingle);
            _choiceSingle.AssignAbstractElement(abstractElement);

            // A target key short-circuits the option checks, and its resolution result is returned
            // as is.
            if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.choice.single");
            }

            // Unlike the segmented mapping, no upper limit on options is checked. Only option.0
            // must exist and carry a non-empty Property value.
            if (!abstractElement.Restrictions.ContainsKey("option.0"))
                return false;

            if (String.IsNullOrEmpty(((Property)abstractElement.Restrictions["option.0"]).Value))
                return false;

            if (SupportMethods.VerifyClientConveniency(context.ClientProperties.SupportedElements, _mappedElements))
                return true;


            return false;
        }

        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            if (!final)
            {
                Position labelTextSize = _labelText.Layout(available, context, final, containerReference);
                // In the measuring pass the choice is placed directly after this label, e.g. X 10
                // with a 60-wide label gives X 70 and reduces Width by 60.
                Position choiceBoxSize = _choiceSingle.Layout(new Position(available.X + labelTextSize.Width,
                    available.Y, available.Width - labelTextSize.Width, available.Height), context, final, containerReference);

                // Only ever increases the container's offset, so the final pass uses the widest
                // label measured.
                if (containerReference.LabelToElementOffset < labelTextSize.Width)
                    containerReference.LabelToElementOffset = labelTextSize.Width;

                return new Position(available.X, available.Y, labelTextSize.Width + choiceBoxSize.Width, Math.Max(labelTextSize.Height, choiceBoxSize.Height));
            }

            else
            {
                Position labelTextSize = _labelText.Layout(available, context, final, containerReference);
                Position choiceBoxSize = _choiceSingle.Layout(new Position(available.X + containerReference.LabelToElementOffset,
                    available.Y, available.Width - containerReference.LabelToElementOffset, available.Height), context, final, containerReference);

                // The returned width counts from the shared offset, so a 120 offset plus a
                // 150-wide choice reports 270 even when this label is narrower.
                return new Position(available.X, available.Y, containerReference.LabelToElementOffset + choiceBoxSize.Width, Math.Max(labelTextSize.Height, choiceBoxSize.Height));
            }
        }

        public AbstractInterfaces.Interfaces.IAbstractElement Source
        {
            get { return _abstractElement; }
        }

        public List<IConcreteElement> MappedElements
        {
            get { return _mappedElements; }
        }

        public double EstimatedEffort
        {
            get
            {
                // Fixed at 3, against 1 for the segmented, number and option mappings in this
                // code.
                return 3;
            }
        }

        public void AppendConcreteContent(XmlElement element)
        {
            foreach (IConcreteElement ele in _mappedElements)
            {
                ele.AppendConcreteContent(element);
            }
        }

        #endregion
    }
}

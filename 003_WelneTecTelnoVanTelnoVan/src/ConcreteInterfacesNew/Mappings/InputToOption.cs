/*
 * Decides whether an input widget can be shown as a label with an option control, then lays out
 * and serializes the pair. CheckAndInit has to run first. It builds the label and the option
 * control and binds them to the source. It then accepts through target resolution, or when exactly
 * the keys option.0 and option.1 exist with empty values and the client supports both elements.
 * Layout uses the same two passes as the other label-plus-control mappings here, sharing the
 * container's LabelToElementOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using System.Xml;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings
{
    class InputToOption : IMapping
    {
        private Context.Context _context;
        private IAbstractElement _abstractElement;
        private List<UIPInputChoice> _options;
        private List<IConcreteElement> _mappedElements;
        private UIPText _labelText;

        private UIPInputOption _choiceOption;

        #region IMapping Members

        public bool CheckAndInit(AbstractInterfaces.Interfaces.IAbstractElement abstractElement, Context.Context context)
        {
            if (!(abstractElement is InputAbstractWidget))
                return false;

            _abstractElement = abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            _labelText = new UIPText();
            _mappedElements.Add(_labelText);
            _labelText.AssignAbstractElement(abstractElement);


            _choiceOption = new UIPInputOption();
            _mappedElements.Add(_choiceOption);
            _choiceOption.AssignAbstractElement(abstractElement);

            // A target key bypasses every option check below, and target resolution alone decides.
            if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.option");
            }

            if (!abstractElement.Restrictions.ContainsKey("option.0"))
                return false;
            // The test is inverted: option.0 must exist and have a null or empty value, and a
            // non-empty value declines.
            if (!String.IsNullOrEmpty(((ConcreteInterfaces.Property)abstractElement.Restrictions["option.0"]).Value))
                return false;

            if (!abstractElement.Restrictions.ContainsKey("option.1"))
                return false;
            // The same empty-value rule applies to option.1.
            if (!String.IsNullOrEmpty(((ConcreteInterfaces.Property)abstractElement.Restrictions["option.1"]).Value))
                return false;
            // A third key, option.2, declines the mapping, so only the pair option.0 and option.1
            // is accepted.
            if (abstractElement.Restrictions.ContainsKey("option.2"))
                return false;

            if (SupportMethods.VerifyClientConveniency(context.ClientProperties.SupportedElements, _mappedElements))
                return true;


            return false;
        }

        public garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position Layout(garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position available, WelneTec.TelnoVan.TelnoVan.Context.Context context, bool final, WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces.IConcreteContainer containerReference)
        {
            if (!final)
            {
                Position labelTextSize = _labelText.Layout(available, context, final, containerReference);
                // In the measuring pass the control follows the label, e.g. a 70-wide label at X 0
                // puts it at X 70 with 70 less width.
                Position choiceBoxSize = _choiceOption.Layout(new Position(available.X + labelTextSize.Width,
                    available.Y, available.Width - labelTextSize.Width, available.Height), context, final, containerReference);

                // Raises the shared offset if this label is wider, so the final pass aligns to the
                // widest label measured.
                if (containerReference.LabelToElementOffset < labelTextSize.Width)
                    containerReference.LabelToElementOffset = labelTextSize.Width;

                return new Position(available.X, available.Y, labelTextSize.Width + choiceBoxSize.Width, Math.Max(labelTextSize.Height, choiceBoxSize.Height));
            }

            else
            {
                Position labelTextSize = _labelText.Layout(available, context, final, containerReference);
                // In the final pass the control starts at the shared offset, e.g. an offset of 120
                // at X 0 gives X 120 whatever this label's width.
                Position choiceBoxSize = _choiceOption.Layout(new Position(available.X + containerReference.LabelToElementOffset,
                    available.Y, available.Width - containerReference.LabelToElementOffset, available.Height), context, final, containerReference);

                // The reported width spans from the offset to the control's end, and the height is
                // the taller of the two parts.
                return new Position(available.X, available.Y, containerReference.LabelToElementOffset + choiceBoxSize.Width, Math.Max(labelTextSize.Height, choiceBoxSize.Height));
            }
        }

        public IAbstractElement Source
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
                return 1;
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

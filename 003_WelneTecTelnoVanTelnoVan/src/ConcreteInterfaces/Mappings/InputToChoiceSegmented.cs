/*
 * Decides whether an input widget can be shown as a label followed by a segmented choice, then
 * lays out and serializes that pair. CheckAndInit must run before the other members. It builds the
 * label and the segmented choice and binds both to the source element. It then accepts through
 * target resolution, or through the option restrictions plus client support. Layout runs in two
 * passes: the non-final pass measures and widens the container's shared LabelToElementOffset, and
 * the final pass places the choice at that common offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Xml;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings
{
    class InputToChoiceSegmented : IMapping
    {
        private Context.Context _context;
        private IAbstractElement _abstractElement;
        private List<UIPInputChoice> _options;
        private List<IConcreteElement> _mappedElements;
        private UIPText _labelText;

        private UIPInputChoiceSegmented _choiceSegmented;

        #region IMapping Members

        public bool CheckAndInit(AbstractInterfaces.Interfaces.IAbstractElement abstractElement, Context.Context context)
        {
            // Only input widgets qualify, and nothing is assigned before this check.
            if (!(abstractElement is InputAbstractWidget))
                return false;

            _abstractElement = abstractElement;
            _context = context;

            _mappedElements = new List<IConcreteElement>();

            // The label is added first, then the choice, and this order fixes the XML output order
            // in AppendConcreteContent.
            _labelText = new UIPText();
            _mappedElements.Add(_labelText);
            _labelText.AssignAbstractElement(abstractElement);


            _choiceSegmented = new UIPInputChoiceSegmented();
            _mappedElements.Add(_choiceSegmented);
            _choiceSegmented.AssignAbstractElement(abstractElement);

            // Restrictions is read without a null test, so the source must supply a dictionary.
            // With a target key present, target resolution alone decides and the option checks
            // below are skipped.
            if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.choice.segmented");
            }

            if (!abstractElement.Restrictions.ContainsKey("option.0"))
                return false;

            // A key option.5 declines the mapping, so only option sets without that key can pass,
            // such as option.0 through option.4.
            if (abstractElement.Restrictions.ContainsKey("option.5"))
                return false;

            // The option.0 entry is cast to Property, and a null or empty value declines.
            if (abstractElement.Restrictions.ContainsKey("option.0"))
                if (String.IsNullOrEmpty(((Property)abstractElement.Restrictions["option.0"]).Value))
                    return false;

            if (SupportMethods.VerifyClientConveniency(context.ClientProperties.SupportedElements, _mappedElements))
                return true;


            return false;
        }

        public Position Layout(Position available, Context.Context context, bool final, ConcreteInterfacesNew.Interfaces.IConcreteContainer containerReference)
        {
            if (!final)
            {
                Position labelTextSize = _labelText.Layout(available, context, final, containerReference);
                Position choiceBoxSize = _choiceSegmented.Layout(new Position(available.X + labelTextSize.Width,
                    available.Y, available.Width - labelTextSize.Width, available.Height), context, final, containerReference);

                // Raises the shared offset to the widest label measured so far, e.g. labels of 80
                // and 120 leave it at 120.
                if (containerReference.LabelToElementOffset < labelTextSize.Width)
                    containerReference.LabelToElementOffset = labelTextSize.Width;

                return new Position(available.X, available.Y, labelTextSize.Width + choiceBoxSize.Width, Math.Max(labelTextSize.Height, choiceBoxSize.Height));
            }

            else
            {
                Position labelTextSize = _labelText.Layout(available, context, final, containerReference);
                // In the final pass the choice starts at the shared offset, not at this label's
                // width. For example, an offset of 120 at X 10 places it at 130 with 120 less
                // width.
                Position choiceBoxSize = _choiceSegmented.Layout(new Position(available.X + containerReference.LabelToElementOffset,
                    available.Y, available.Width - containerReference.LabelToElementOffset, available.Height), context, final, containerReference);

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
                return 1;
            }
        }

        public void AppendConcreteContent(XmlElement element)
        {
            foreach (IConcreteElement ele in _mappedElements)
                ele.AppendConcreteContent(element);
        }

        #endregion
    }
}

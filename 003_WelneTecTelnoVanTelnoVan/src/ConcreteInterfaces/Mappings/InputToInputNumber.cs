/*
 * Decides whether an input widget can be shown as a label beside a number field, then lays out and
 * serializes the pair. CheckAndInit creates the label and the number field and binds both to the
 * source element. It then accepts through target resolution, or when bounds, a current value and
 * client support are all present. It must precede Layout and AppendConcreteContent. Layout first
 * measures to widen the container's LabelToElementOffset, then aligns the field at that offset in
 * the final pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.Support;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using System.Xml;
using Position = garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces.Position;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings
{
    class InputToInputNumber : IMapping
    {
        private Context.Context _context;
        private IAbstractElement _abstractElement;
        private List<UIPInputChoice> _options;
        private List<IConcreteElement> _mappedElements;
        private UIPText _labelText;

        private UIPInputNumber _uipInputNumber;

        #region IMapping Members

        public bool CheckAndInit(AbstractInterfaces.Interfaces.IAbstractElement abstractElement, Context.Context context)
        {
            
            if(!(abstractElement is InputAbstractWidget))
                return false;

            _abstractElement = abstractElement;
            _context = context;

            // The list is rebuilt on every call, so a repeated CheckAndInit drops elements from an
            // earlier one.
            _mappedElements = new List<IConcreteElement>();

            _labelText = new UIPText();
            _mappedElements.Add(_labelText);
            _labelText.AssignAbstractElement(abstractElement);

            _uipInputNumber = new UIPInputNumber();
            _mappedElements.Add(_uipInputNumber);
            _uipInputNumber.AssignAbstractElement(abstractElement);

            // When a target key exists, its resolution is the whole answer, and the bound and
            // value checks are not applied.
            if (abstractElement.Restrictions.ContainsKey("welnetec.target"))
            {
                return SupportMethods.ResolveTargetMapping(abstractElement, "public.input.number");
            }

            // Only presence is checked: value.min and value.max must be restriction keys and value
            // a property key. Their contents are not parsed or compared.
            if (!abstractElement.Restrictions.ContainsKey("value.min"))
                return false;

            if (!abstractElement.Restrictions.ContainsKey("value.max"))
                return false;

            if (!abstractElement.Properties.ContainsKey("value"))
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
                // The number field gets the space to the right of the measured label, e.g. a
                // 300-wide area with a 90-wide label leaves 210.
                Position numberFieldSize = _uipInputNumber.Layout(new Position(available.X + labelTextSize.Width,
                    available.Y, available.Width - labelTextSize.Width, available.Height), context, final, containerReference);

                if(containerReference.LabelToElementOffset < labelTextSize.Width)
                    containerReference.LabelToElementOffset = labelTextSize.Width;

                // Height is the taller of the two parts, e.g. a 20-high label and a 28-high field
                // give 28.
                return new Position(available.X, available.Y, labelTextSize.Width + numberFieldSize.Width, Math.Max(labelTextSize.Height, numberFieldSize.Height));
            }

            else
            {
                Position labelTextSize = _labelText.Layout(available,context, final, containerReference);
                // In the final pass the field's X comes from the shared offset, which the
                // measuring pass raised to the widest label.
                Position numberFieldSize = _uipInputNumber.Layout(new Position(available.X + containerReference.LabelToElementOffset,
                    available.Y, available.Width - containerReference.LabelToElementOffset, available.Height), context, final, containerReference);

                return new Position(available.X, available.Y, containerReference.LabelToElementOffset + numberFieldSize.Width, Math.Max(labelTextSize.Height, numberFieldSize.Height));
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
            get {
                return 1;
            }
        }

        /// <summary>
        /// Writes the label before the number field, following the order of the mapped list.
        /// </summary>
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

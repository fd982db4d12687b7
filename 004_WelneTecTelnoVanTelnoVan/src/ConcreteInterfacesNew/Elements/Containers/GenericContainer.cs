/*
 * Transparent concrete container for a generic abstract container. It adds no XML element of its
 * own, takes whatever space it is offered, and writes its abstract children straight into the
 * parent element. AssignAbstractElement must be called before content is appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;

namespace WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers
{
    public class GenericContainer : IConcreteContainer
    {
        private readonly List<Type> _compliesTo;
        private IAbstractElement _correspondingAbstractElement;

        public GenericContainer()
        {
            // Matching is by exact runtime type, so a subclass of GenericAbstractContainer does
            // not match.
            _compliesTo = new List<Type> {typeof (GenericAbstractContainer)};
        }

        #region IConcreteElement Members

        public string Class
        {
            get { return ""; }
        }

        public Position Position { get; set; }

        public Hashtable Properties { get; private set; }

        /// <summary>
        /// The mapping lays out the children; the transparent container takes the space it is given.
        /// </summary>
        public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
        {
            return available;
        }

        public void AppendConcreteContent(System.Xml.XmlElement element)
        {
            // Children become direct children of the given element; the cast needs the assigned
            // element to be an IAbstractContainer.
            foreach (IAbstractElement subElement in ((IAbstractContainer) _correspondingAbstractElement).Elements)
            {
                subElement.AppendConcreteContent(element);
            }
        }

        public bool CompliesToAbstractElement(IAbstractElement abstractElement)
        {
            if (_compliesTo.Contains(abstractElement.GetType())) return true;
            return false;
        }

        public void AssignAbstractElement(IAbstractElement abstractElement)
        {
            _correspondingAbstractElement = abstractElement;
        }

        #endregion

        #region IConcreteContainer Members

        /// <summary>
        /// Returns a new empty list on every read, so items added to it are lost.
        /// </summary>
        public List<IConcreteElement> Elements
        {
            get { return new List<IConcreteElement>(); }
        }

        public int LabelToElementOffset { get; set; }

        #endregion
    }
}

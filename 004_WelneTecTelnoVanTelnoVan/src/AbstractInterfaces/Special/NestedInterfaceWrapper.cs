/*
 * Lets a whole nested abstract interface sit in a container's element list as a widget. Every
 * element member except AbstractInterfaceReference reads or writes the nested interface's root
 * container. Class, label, mappings, effort, layout and content therefore all come from that
 * container, and the wrapper keeps no mapping state of its own. Behaviors is always null.
 */
using System.Collections;
using System.Collections.Generic;
using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Labels;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Interfaces;

namespace WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Special
{
	internal class NestedInterfaceWrapper : IAbstractWidget {
		private readonly AbstractInterface _nestedAbstractInterface;
		/// <summary>
		/// The interface that holds this wrapper, kept apart from the wrapped one;
		/// GenericAbstractContainer sets it to the enclosing interface.
		/// </summary>
		private AbstractInterface _abstractInterfaceReference;

		public NestedInterfaceWrapper(AbstractInterface nestedAbstractInterface)
		{
			_nestedAbstractInterface = nestedAbstractInterface;
		}

		/// <summary>
		/// The wrapped interface, fixed at construction.
		/// </summary>
		public AbstractInterface NestedInterface {
			get {
				return _nestedAbstractInterface;
			}
		}

		#region Implementation of IAbstractElement

		public Hashtable Restrictions {
			get {
				// Each getter reads RootContainer anew on every call.
				return _nestedAbstractInterface.RootContainer.Restrictions;
			}
		}

		public AbstractLabel Label {
			get {
				return _nestedAbstractInterface.RootContainer.Label;
			}
		}

		public double Importance {
			get {
				return _nestedAbstractInterface.RootContainer.Importance;
			}
		}

		public string Class {
			get {
				return _nestedAbstractInterface.RootContainer.Class;
			}
		}

		public Hashtable Properties {
			get {
				return _nestedAbstractInterface.RootContainer.Properties;
			}
		}

		public List<IMapping> Mappings {
			get {
				return _nestedAbstractInterface.RootContainer.Mappings;
			}
		}

		public int CurrentMappingIndex {
			get {
				return _nestedAbstractInterface.RootContainer.CurrentMappingIndex;
			} set {
			}
		}

		public ElementStringIdentifier ElementStringIdentifier {
			get {
				return _nestedAbstractInterface.RootContainer.ElementStringIdentifier;
			}
		}

		public AbstractInterface AbstractInterfaceReference {
			get {
				return _abstractInterfaceReference;
			}
			set {
				_abstractInterfaceReference = value;
			}
		}

		public Position Position {
			get {
				return _nestedAbstractInterface.RootContainer.Position;
			}
			set {
				// Writes straight through, so positioning the wrapper moves the root container
				// itself.
				_nestedAbstractInterface.RootContainer.Position = value;
			}
		}

		public void AppendConcreteContent(System.Xml.XmlElement element)
		{
			// Content, effort and mapping computation all defer to the root container, so the
			// nested tree is handled as one element of the outer one.
			_nestedAbstractInterface.RootContainer.AppendConcreteContent(element);
		}

		public double EstimatedEffort { 
			get {
				return _nestedAbstractInterface.RootContainer.EstimatedEffort;
			}
		}

		public void ComputeAvailableMappings(MappingsProvider mappingsProvider)
		{
			_nestedAbstractInterface.RootContainer.ComputeAvailableMappings(mappingsProvider);
		}

		#endregion

		#region Implementation of ILayoutable

		public Position Layout(Position available, Context.Context context, bool final, IConcreteContainer containerReference)
		{
			// Layout uses the root container's own chosen mapping, and the position returned is
			// whatever that container's Layout gives.
			return _nestedAbstractInterface.RootContainer.Layout(available, context, final, containerReference);
		}

		#endregion

		#region Implementation of IAbstractWidget

		public Hashtable Behaviors {
			get {
				return null;
			}
		}

		public void Initialize(System.Xml.XmlNode widgetNode)
		{
		}

		#endregion
	}
}

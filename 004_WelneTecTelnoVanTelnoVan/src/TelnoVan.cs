using System;
using System.IO;
using System.Xml;
using System.Windows;


using garrovex.UCH.UIProtocolUIPM.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using WelneTec.TelnoVan.TelnoVan.Optimization;
using WelneTec.TelnoVan.TelnoVan.Support;
using UIProtocolServer.Core.Common;
using UIProtocolServer.Utils;

namespace WelneTec.TelnoVan.TelnoVan
{
    /// <summary>
    /// An TelnoVan class responsible for generation of user interface based od user interface protocol. 
    /// This class offers two kind of generation, the first is based on template deffinition and the second is based on 
    /// abstract interface deffinition.     
    /// The abstract interface deffinition is strable (it is transformed into an artificial abstract interface which supports IUIEvent interface) and producess an artificial interface. 
    /// </summary>
    public class TelnoVan
    {
        /// <summary>
        /// A provider for abstract interfaces. It may be located and run as an own 
        /// background ware server in the future.
        /// </summary>
        private readonly AbstractInterfaceProvider _abstractInterfaceProvider;

        /// <summary>
        /// Only one reference to the ConcreteInterfacceBuilder is used
        /// </summary>
        private readonly ConcreteInterfaces.ConcreteInterfaceBuilder _concreteInterfaceBuilder;

        /// <summary>
        /// The constructor for an instance of a user interface generator.
        /// The constructor initializes the abstract interface provider. The provider
        /// contains both the static abstract interface as well as the abstract interface
        /// for the presentation layer phase.
        /// </summary>
        public TelnoVan(FileInfo[] abstractInterfaces)
        {
            // The provider and the builder both receive this generator, so they can reach each
            // other through it.
            _abstractInterfaceProvider = new AbstractInterfaceProvider(this, abstractInterfaces);
            _concreteInterfaceBuilder = new WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.ConcreteInterfaceBuilder(this);
        }

        /// <summary>
        /// A propetry for AbstractInterfaceProvider.
        /// </summary>
        public AbstractInterfaceProvider AbstractInterfaceProvider
        {
            get { return _abstractInterfaceProvider; }
        }

        /// <summary>
        /// A propetry for WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.ConcreteInterfaceBuilder.
        /// </summary>
        public WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.ConcreteInterfaceBuilder ConcreteInterfaceBuilder
        {
            get { return _concreteInterfaceBuilder; }
        }

        /// <summary>
        /// A method for getting interface. 
        /// The input parameters are an interface definition class name and the possible context.
        /// </summary>
        /// <param name="class">Name of an interface class. It start with "public." and must corespond with interface definition file in the Applications directory</param>
        /// <param name="context">A context referes to externally and internally available resources of current UI protocol realization. For example 
        /// the information about users preferenses, client sie, platform used, temperature, time and date, osvetlenizero current room, user state, curent task, 
        /// etc. This environment is in this phase used to an artificial abstrat interface creation and then a real abstract interface creation based on a seleteced mapping configuration, but later it may 
        /// be a data base of apropriate configurations for an interface elements mapping. </param>
        /// <returns>An artificial interface, which may contain both abstract and concrete interface components. A number of concrete interface components depend on 
        /// mapping configuration, which may contain one, or more (chained) abstract interface element.</returns>
        public Interface GetInterface(string @class, Context.Context context)
        {
            return GetInterface(@class, context, null);
        }

        /// <summary>
        /// Any exception from the builder is logged and swallowed, so callers get null instead of
        /// an exception. The two-argument overload passes a null available space.
        /// </summary>
        public Interface GetInterface(string @class, Context.Context context, Position availableSpace)
        {
            try
            {
                return _concreteInterfaceBuilder.GetInterface(@class, context, availableSpace);
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
            }
            return null;
        }


        /// <summary>
        /// This method is used for to update existing abstract interface in interface provider
        /// </summary>
        /// <param name="documentRootElement"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public Interface UpdateAbstractInterface(XmlElement documentRootElement, Context.Context context)
        {
            // The "working" flag in the public.welnetec model is set to true while the interface is
            // rebuilt, and back to false even when the update or build throws.
            context.ModelManager.UpdateModel("public.welnetec", "working", "true", null);
            try
            {
                AbstractInterface queryResult = _abstractInterfaceProvider.UpdateAbstractInterface(documentRootElement, context);
                return _concreteInterfaceBuilder.GetInterface(queryResult.Class, context);
            }
            finally
            {
                context.ModelManager.UpdateModel("public.welnetec", "working", "false", null);
            }
        }

        /// <summary>
        /// Updates the provider's abstract interface only. No concrete interface is built and the
        /// working flag is not touched.
        /// </summary>
        public void PrepareAbstractInterface(XmlElement documentRootElement, Context.Context context)
        {
            _abstractInterfaceProvider.UpdateAbstractInterface(documentRootElement, context);
        }

        public void AddAbstractInterface(XmlElement rootElement)
        {
            _abstractInterfaceProvider.AddAbstractInterface(rootElement);
        }


    }
}

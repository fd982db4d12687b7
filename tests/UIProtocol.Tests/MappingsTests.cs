/*
 * Creates mapping and heuristic classes from the mappings assembly by full type name and checks
 * them on hand-built abstract elements, plus one case that needs a running server. Create loads
 * the assembly by name, throws if the type is absent, and casts the new instance to the requested
 * interface. The first fact checks which container mappings accept an unlabelled container when
 * the client supports only public.scroll. The second fact reuses GeneratedInterfaceTests.Run, so
 * the class joins the ClientDevice collection and xUnit does not run it in parallel with other
 * users of port 6789. The third fact transforms a small page tree and checks the back labels.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;
using WelneTec.TelnoVan.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using WelneTec.TelnoVan.TelnoVan.Context;
using Xunit;

namespace UIProtocol.Tests
{
    /// <summary>
    /// The mappings plug-in (WelneTec.Mappings.dll): its classes are created by name, as the
    /// generator creates them, where a generated interface cannot reach the case.
    /// </summary>
    [Collection("ClientDevice")]
    public class MappingsTests
    {
        private static T Create<T>(string typeName)
        {
            // Assembly.GetType with true throws TypeLoadException when the name is not found,
            // rather than returning null.
            return (T)Activator.CreateInstance(Assembly.Load("WelneTec.Mappings").GetType(typeName, true));
        }

        [Fact]
        public void ContainerWithoutLabelObjectIsTakenAsUnlabelled()
        {
            // A client model whose only supported element is public.scroll, given through the
            // supported_elements item.
            Context context = new Context(new ClientProperties(new Model(null, "igs.client.test",
                new[] { new ModelItem("supported_elements", null, "public.scroll") }, ModelType.Client)), null, null, null, null);
            GenericAbstractContainer container = new GenericAbstractContainer(null, null, null, null, new List<IAbstractElement>());
            const string mappings = "WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Mappings.Containers.";
            // Under this context, the frame mapping must refuse the unlabelled container, while
            // the scroll mapping and the generic mapping accept it.
            Assert.False(Create<IMapping>(mappings + "GenericContainerToFrameContainer").CheckAndInit(container, context));
            Assert.True(Create<IMapping>(mappings + "GenericContainerToScrollContainer").CheckAndInit(container, context));
            Assert.True(Create<IMapping>("WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings.GenericContainerToGenericContainer").CheckAndInit(container, context));
        }

        [Fact]
        public void FillChildOfANestedContainerIsPlacedInThatContainersOwnCoordinates()
        {
            GeneratedInterfaceTests.Run("public.text", client =>
            {
                XmlElement generated = GeneratedInterfaceTests.RequestInterface(client, "class", "demo.nested");
                int[] left = GeneratedInterfaceTests.Position(generated.SelectSingleNode("//element[property/@value='Left']"));
                int[] fill = GeneratedInterfaceTests.Position(generated.SelectSingleNode("//container[element/property/@value='Right']"));
                // The container that holds the fill container must start below y 0, so equal
                // values below can only hold in coordinates local to that container.
                Assert.True(GeneratedInterfaceTests.Position(generated.SelectSingleNode("//container[container/element/property/@value='Right']"))[1] > 0);
                Assert.Equal(left[1], fill[1]);
                // The fill must share Left's y and start where Left ends; e.g. Left at 0,10 with
                // width 80 puts the fill at x 80, y 10.
                Assert.Equal(left[0] + left[2], fill[0]);
            });
        }

        [Fact]
        public void PagesForVisionImpairedBackTriggerNamesOnlyTheirOwnParents()
        {
            XmlDocument document = new XmlDocument();
            // The root holds one container, which in turn holds a container titled Settings and a
            // container with no label.
            document.LoadXml("<interface class=\"demo.pages\"><container><container>" +
                "<container><label><property name=\"title\" value=\"Settings\"/></label></container>" +
                "<container/></container></container></interface>");
            IAbstractInterface pages = Create<IHeuristic>("WelneTec.Mappings.Heuristics.TransformAUIForVI")
                .TransformAUI(new AbstractInterface(document.DocumentElement, null));

            List<IAbstractElement> level = pages.RootContainer.Elements;
            Assert.Equal(".. Settings", ((IAbstractContainer)level[1]).Elements[0].Label.Text.Value);
            // The first element of the second page must read ".. Settings", and that of the third
            // page ".. " with a trailing space.
            Assert.Equal(".. ", ((IAbstractContainer)level[2]).Elements[0].Label.Text.Value);
        }
    }
}

/*
 * Checks generator classes directly in the test process, plus one round trip through a running
 * server. The first fact builds two mappings by type name and checks the estimated effort of a
 * display widget that has no chosen mapping. The second checks which abstract elements four
 * container classes and two input classes accept or refuse. The third starts a server with a
 * JavaScript handler and a models file, sends an abstract update that fails, then requests a model
 * and expects its working property to be false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Containers;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.AbstractInterfaces.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces.Interfaces;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Containers;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Elements.Widgets;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Interfaces;
using Xunit;

namespace UIProtocol.Tests
{
    /// <summary>
    /// The generator's own classes where no generation run reaches the case, and the working flag
    /// of an abstract interface update sent by a JavaScript handler.
    /// </summary>
    public class GeneratorTests
    {
        [Fact]
        public void AWidgetWithoutAChosenMappingEstimatesItsLowestMappingEffort()
        {
            // The plug-in's mappings are internal; the generator creates them by reflection too.
            List<IMapping> mappings = new List<IMapping>();
            foreach (string name in new[] { "DisplayToText", "DisplayToMediaStill" })
            {
                // Type.GetType with throwOnError set to true throws if the assembly or the type
                // cannot be loaded, so a renamed mapping fails the test here.
                mappings.Add((IMapping)Activator.CreateInstance(Type.GetType("WelneTec.TelnoVan.TelnoVan.ConcreteInterfacesNew.Mappings." + name + ", WelneTec.Mappings", true)));
            }
            // Index -1 leaves no mapping chosen, so the expected effort of 1 must come from the
            // mappings list itself.
            DisplayAbstractWidget display = new DisplayAbstractWidget { Mappings = mappings, CurrentMappingIndex = -1 };
            Assert.Equal(1, display.EstimatedEffort);
        }

        [Fact]
        public void ContainersComplyWithAbstractContainersAndInputsWithInputElements()
        {
            // A container with no children and null for the other four arguments is enough for the
            // compliance checks.
            GenericAbstractContainer container = new GenericAbstractContainer(null, null, null, null, new List<IAbstractElement>());
            foreach (IConcreteElement concrete in new IConcreteElement[] { new FrameContainer(), new ScrollContainer(), new TabsContainer(), new TableContainer() })
            {
                Assert.True(concrete.CompliesToAbstractElement(container), concrete.Class);
                // Every container class must refuse a trigger widget.
                Assert.False(concrete.CompliesToAbstractElement(new TriggerAbstractWidget()), concrete.Class);
            }
            foreach (IConcreteElement input in new IConcreteElement[] { new UIPInputNumber(), new UIPInputText() })
            {
                Assert.True(input.CompliesToAbstractElement(new InputAbstractWidget()), input.Class);
                // Both input classes must refuse a display widget.
                Assert.False(input.CompliesToAbstractElement(new DisplayAbstractWidget()), input.Class);
            }
        }

        [Fact]
        public void FailedAbstractUpdateLeavesTheGeneratorNotWorking()
        {
            using (ServerProcess server = new ServerProcess(dir =>
            {
                foreach (string file in new[] { "Applications/handlers/build.abstract.js", "Applications/interfaces/data/igs.models.xml" })
                {
                    Directory.CreateDirectory(Path.Combine(dir, Path.GetDirectoryName(file)));
                    // Each script or model is copied from the test output's Handlers folder to its
                    // own path, and its directory is created first because File.Copy does not
                    // create it.
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Handlers", Path.GetFileName(file)), Path.Combine(dir, file));
                }
            }))
            using (UipConnection client = server.Connect())
            {
                client.Login("demo.client", "protocol.elements", "public.text public.container");
                // The root demo.root has no abstract interface, so the update of demo.other fails.
                client.Send(UipConnection.Event("build.abstract", "class", "demo.other", "text", "Other"));
                // The model is requested after the update on the same connection, and
                // ReceiveContaining skips every message until the model reply arrives.
                client.Send(UipConnection.Event("public.request.model", "id", "public.welnetec"));
                Assert.Contains("name=\"working\" value=\"false\"", client.ReceiveContaining("<model id=\"public.welnetec\">"));
            }
        }
    }
}

var b = buildersFactory.createAbstractInterfaceBuilder();
b.initializeInterface(event.properties["class"]);
b.introduceContainer(null);
b.introduceElement("public.display");
b.introduceLabel(event.properties["text"], null, null);
b.finalizeLabel();
b.finalizeElement();
b.finalizeContainer();
if (event.properties["to"] == "server") server.sendCreatedObjects(b); else client.sendCreatedObjects(b);

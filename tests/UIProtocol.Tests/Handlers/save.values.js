var persistent = garrovex.UCH.UIProtocolUIPM.UIEventHandling.ModelUpdateType.persistent;
server.updateModel("saved.server", "value", event.properties["value"], persistent);
client.updateModel("saved.client", "value", null, event.properties["value"], 0, null, persistent);

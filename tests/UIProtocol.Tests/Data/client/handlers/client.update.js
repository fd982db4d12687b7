var types = garrovex.UCH.UIProtocolUIPM.UIEventHandling.ModelUpdateType;
var type = event.properties["type"] == "complete" ? types.complete : event.properties["type"] == "invalidate" ? types.invalidate : types.partial;
client.updateModel(event.properties["model"], event.properties["name"], null, event.properties["value"], 0, null, type);

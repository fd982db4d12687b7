var value = event.properties["value"];
client.updateModel("echoed", "value", value == null ? "absent" : value);

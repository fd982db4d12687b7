var value = event.properties["value"];
client.updateModel("echo", "value", value == null ? "absent" : value);

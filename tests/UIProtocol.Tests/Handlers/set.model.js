client.updateModel("m", event.properties["name"], event.properties["value"]);

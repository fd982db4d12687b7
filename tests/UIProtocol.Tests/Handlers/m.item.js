client.updateModel("seen", "item", event.properties["model.name"] + "=" + event.properties["model.value"]);

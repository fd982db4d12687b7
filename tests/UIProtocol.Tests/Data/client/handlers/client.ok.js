client.updateModel("client.reply", "text", event.properties["element"] + " " + event.properties["value"] + " " + event.properties["missing"]);

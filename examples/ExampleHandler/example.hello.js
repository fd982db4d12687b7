// Runs for the event "example.hello", like the C# HelloHandler.
client.updateModel("example", "text", event.properties["value"]);

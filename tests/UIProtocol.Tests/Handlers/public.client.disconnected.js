server.updateModel("clients", "gone", client.class);

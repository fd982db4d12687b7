server.updateModel("boot", "ready", "yes");
server.logMessage("init.boot done");

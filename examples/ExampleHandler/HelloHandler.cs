using ICSharpEventHandler;

namespace ExampleHandler
{
    /// <summary>
    /// Runs for the event "example.hello" and puts its "value" property into the model
    /// "example", item "text", which the client receives as a partial model update.
    /// </summary>
    public class HelloHandler : ICSharpEventHandler.ICSharpEventHandler
    {
        public string Class
        {
            get { return "example.hello"; }
        }

        public void HandleEvent(IEvent @event, IClient client, IServer server)
        {
            client.updateModel("example", "text", @event.properties["value"]);
        }
    }
}

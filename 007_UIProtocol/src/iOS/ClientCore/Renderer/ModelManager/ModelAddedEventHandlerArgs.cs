/*
 * Carries the id of a model that was added, in a public field that can be changed.
 */
using UIProtocol.UiClientCore.Renderer;

namespace UIProtocol.iOS.ClientCore.Renderer.ModelManager
{
    public class ModelAddedEventHandlerArgs
    {
        public string ModelId;

        public ModelAddedEventHandlerArgs(string modelId)
        {
            this.ModelId = modelId;
        }
    }
}

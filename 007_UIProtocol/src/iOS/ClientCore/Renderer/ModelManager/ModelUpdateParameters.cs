/*
 * Bundles a model, the XML node describing an update to it, and an update number. All three are
 * set once in the constructor and only read afterwards, though the model and node objects
 * themselves may still change.
 */
using UIProtocol.UiClientCore.Renderer;
using System.Xml;
using UiTv.Renderer.ModelManager;

namespace UIProtocol.iOS.ClientCore.Renderer.ModelManager
{
    class ModelUpdateParameters
    {
        private readonly Model _model;
        private readonly XmlNode _modelNode;
        private readonly int _updateId;

        public ModelUpdateParameters(Model model, XmlNode modelNode, int updateId)
        {
            this._model = model;
            this._modelNode = modelNode;
            this._updateId = updateId;
        }

        public int UpdateId
        {
            get { return this._updateId; }
        }

        public XmlNode ModelNode
        {
            get { return this._modelNode; }
        }

        public Model Model
        {
            get { return this._model; }
        }
    }
}

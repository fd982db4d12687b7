using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.UIProtocolServer;
using UIProtocolServer.Core.Interfaces;
using UIProtocolServer.ModelHandling;
using UIProtocolServer.Utils;

namespace garrovex.UCH.UIProtocolUIPM.ModelHandling
{
    /// <summary>
    /// Model object, represents hierarchical unordered object.
    /// </summary>
    public class Model : IModel
    {
        private readonly string _id;

        /// <summary>
        /// Model name
        /// </summary>
        public string Id { get { return _id; } }

        /// <summary>
        /// List of model aliases
        /// </summary>
        private readonly List<string> _aliases;

        /// <summary>
        /// Content of the model in xml format.
        /// </summary>
        public string Content { get { return GetXmlContent(); } }

        /// <summary>
        /// List of model aliases
        /// </summary>
        public List<string> Aliases { get { return this._aliases; } }

        /// <summary>
        /// Model values
        /// </summary>
        private readonly List<ModelItem> _values;

        public List<ModelItem> Values
        {
            get { return _values; }
        }

        private readonly ModelType _modelType;

        /// <summary>
        /// Client to which this model is bound.
        /// </summary>
        /// <remarks>
        /// If communication mode is client-server (as a whole communication processed by server), there is only one model manager that stores all models.
        /// This property is used to separate model for each client
        /// </remarks>
        private readonly XmlClient _boundClient;
        private ModelManager _modelManagerReference;

        public string BoundSocket
        {
            get; 
            set;
        }

        public XmlClient BoundClient
        {
            get { return _boundClient; }
        }

        public ModelType ModelType
        {
            get { return _modelType; }
        }

        private ModelVariant _modelVariant;
        public ModelVariant Variant
        {
            get { return _modelVariant; }
            set { _modelVariant = value; }
        }

        /// <summary>
        /// Constructor, adds all values into model 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="values"></param>
        public Model(XmlClient boundClient, ModelManager modelManagerReference, string id, IEnumerable<ModelItem> values, ModelType modelType)
        {
            // The manager reference is used only to resolve keyed values in GetModelValue; a null
            // manager fails there only when an item has a key.
            _modelManagerReference = modelManagerReference;
            _values = new List<ModelItem>();
            _aliases = new List<string>();

            //add default alias to aliases list.
            _aliases.Add(id);

            _modelType = modelType;
            _boundClient = boundClient;
            _id = id;

            // Items are copied into a new list, but the ModelItem objects themselves are shared
            // with the caller, so later edits to them change this model too.
            foreach (var value in values)
            {
                _values.Add(value);
            }
        }

        public Model(ModelManager modelManagerReference, string id, IEnumerable<ModelItem> values, ModelType modelType)
            : this(null, modelManagerReference, id, values, modelType)
        {

        }

        /// <summary>
        /// Returns model in xml format
        /// </summary>
        public string GetXmlContent(string alias = null)
        {
            // A null alias falls back to the model id; HandleModelRequest passes the requested id
            // explicitly.
            if(alias == null)
                alias = _id;

            Command command = new Command(CommandType.Model, 0);

            CommandItem commandItem = new CommandItem();
            commandItem.Attributes.Add("id", alias);

            foreach (ModelItem modelItem in _values)
            {
                try
                {
                    // Properties are keyed by item name, so a second item with the same name
                    // throws ArgumentException; it is logged and skipped, and only the first such
                    // item is written.
                    commandItem.Properties.Add(modelItem.Name, new PropertyEntry(modelItem.Name, modelItem.Key,  modelItem.Value));
                }
                catch (ArgumentException ex)
                {
                    Log.Write(SeverityEnum.ERROR, "ModelManager", "GetXmlContext", string.Format("Argumet exception: {0}", ex.Message));
                }
            }

            command.Items.Add(commandItem);
            StringBuilder sb = new StringBuilder();
            // Indented output is what Save writes to disk, so stored files stay readable by hand.
            XmlTextWriter writer = new XmlTextWriter(new StringWriter(sb));
            writer.Formatting = Formatting.Indented;
            command.WriteXmlTo(writer);

            return sb.ToString();
        }

        /// <summary>
        /// Returns the first item with a matching name, or null when none matches; the name
        /// comparison is case-sensitive.
        /// </summary>
        public ModelItem GetModelItem(string name)
        {
            foreach (ModelItem modelItem in _values)
            {
                if (modelItem.Name == name)
                {
                    return modelItem;
                }
            }

            return null;
        }

        public string GetModelValue(string name)
        {
            ModelItem item = GetModelItem(name);

            if (item == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(item.Key))
            {
                return item.Value.ToString();
            }
            else//resolve key
            {
                // key example: urc.peripherals.tv:power

                string modelKey = item.Key.Substring(0, item.Key.IndexOf(":"));
                // Everything after the first colon is the property name, so
                // "urc.peripherals.tv:power" resolves property "power" in model
                // "urc.peripherals.tv"; the lookup recurses if that property is itself keyed.
                string modelKeyProperty = item.Key.Substring(item.Key.IndexOf(":") + 1);
                return this._modelManagerReference.GetModel(modelKey).GetModelValue(modelKeyProperty);
            }


        }

        /// <summary>
        /// Overwrites any existing file at the path with the current XML content.
        /// </summary>
        public void Save(string path)
        {
            string content = Content;
            using (StreamWriter outfile = new StreamWriter(path))
            {
                outfile.Write(content);
            }
        }
    }
}

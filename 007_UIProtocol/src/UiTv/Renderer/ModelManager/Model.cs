using System.Collections;
using System.ComponentModel;

namespace UiTv.Renderer.ModelManager
{
    /// <summary>
    /// One model: its items by name. Bindings read an item's value through the string indexer.
    /// </summary>
    public class Model : INotifyPropertyChanged
    {
        private readonly string _id;
        private readonly Hashtable _values = new Hashtable();

        public Model(string id, UIProtocol.iOS.ClientCore.Renderer.ModelManager.ModelManager modelManager)
        {
            _id = id;
        }

        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// The items (ModelItem) by name.
        /// </summary>
        public Hashtable Values
        {
            get { return _values; }
        }

        /// <summary>
        /// A property per item, named as the item and keyed "model:item", so an element bound to
        /// this model binds each property to its item.
        /// </summary>
        public Hashtable Properties
        {
            get
            {
                Hashtable properties = new Hashtable();
                foreach (ModelItem item in new ArrayList(_values.Values))
                {
                    properties[item.Name] = new Property(item.Name, item.Value, string.Format("{0}:{1}", _id, item.Name), null);
                }
                return properties;
            }
        }

        /// <summary>
        /// The item's value as text, or null when the item is absent.
        /// </summary>
        public string this[string key]
        {
            get
            {
                ModelItem item = (ModelItem)_values[key];
                if (item == null || item.Value == null) return null;
                return item.Value.ToString();
            }
        }

        /// <summary>
        /// Adds the item or changes the one held, so bindings to the held item see the new value.
        /// </summary>
        public void UpdateValue(string name, string key, object value, string interpolation, int duration)
        {
            ModelItem item = (ModelItem)_values[name];
            if (item == null)
            {
                _values[name] = new ModelItem(this, name, key, value, interpolation, duration);
            }
            else
            {
                item.Key = key;
                item.Value = value;
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        /// <summary>
        /// A detached copy of the item, or null when it is absent.
        /// </summary>
        public ModelItem GetValueAsModelItemCopy(string name)
        {
            ModelItem item = (ModelItem)_values[name];
            if (item == null) return null;
            return new ModelItem(this, item.Name, item.Key, item.Value, null, 0);
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

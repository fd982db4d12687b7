using System.ComponentModel;

namespace UiTv.Renderer.ModelManager
{
    /// <summary>
    /// One item of a model: its name, key and value; a binding to Value follows its changes.
    /// </summary>
    public class ModelItem : INotifyPropertyChanged
    {
        private readonly string _name;
        private object _value;

        /// <summary>
        /// The interpolation and duration are accepted as the protocol carries them; the client
        /// does not animate.
        /// </summary>
        public ModelItem(Model model, string name, string key, object value, string interpolation, int duration)
        {
            _name = name;
            Key = key;
            _value = value;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Key { get; internal set; }

        public object Value
        {
            get { return _value; }
            internal set
            {
                _value = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

namespace garrovex.UCH.UIProtocolUIPM.ModelHandling
{
    /// <summary>
    /// One named property of a model, with its key and value.
    /// </summary>
    public class ModelItem
    {
        private readonly string _name;

        public ModelItem(string name, string key, object value)
        {
            _name = name;
            Key = key;
            Value = value;
        }

        public string Name { get { return _name; } }

        public string Key { get; set; }

        public object Value { get; set; }
    }
}

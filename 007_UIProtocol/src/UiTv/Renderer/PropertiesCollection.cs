using System.Collections.Specialized;

namespace UiTv.Renderer
{
    /// <summary>
    /// The properties of an event by name, kept in the order they were added.
    /// </summary>
    public class PropertiesCollection : OrderedDictionary
    {
        public void Add(Property property)
        {
            this[property.Name] = property;
        }
    }
}

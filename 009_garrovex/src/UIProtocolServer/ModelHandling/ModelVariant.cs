using System;
using System.Collections;
using System.Xml;
using garrovex.UCH.UIProtocolUIPM.ModelHandling;
using WelneTec.TelnoVan.TelnoVan.ConcreteInterfaces;

namespace UIProtocolServer.ModelHandling {
    /// <summary>
    ///  Creates here a variant
    /// </summary>
    public class ModelVariant {
        /// <summary>
        /// Hastable with all properties of this variant
        /// </summary>
        private readonly Hashtable _properties;

        /// <summary>
        /// General standard constructor
        /// </summary>
        public ModelVariant() {
            // Kept empty; with no properties this variant matches any non-null variant under ==.
            _properties = new Hashtable();
        }

        /// <summary>
        /// Generates a variant from xmlnode
        /// </summary>
        /// <param name="variantNode">The xmlnode</param>
        public ModelVariant(XmlNode variantNode) {
            _properties = new Hashtable();
            if (variantNode != null) {
                foreach (XmlNode propertyNode in variantNode.SelectNodes("./property")) {
                    Property property = new Property(propertyNode);
                    // Keyed by name, so a second property with the same name makes Hashtable.Add
                    // throw ArgumentException.
                    _properties.Add(property.Name, property);
                }
            }
        }

        /// <summary>
        /// Generates a variant from a model
        /// </summary>
        /// <param name="variantModel">The model</param>
        public ModelVariant(Model variantModel) {
            _properties = new Hashtable();
            if (variantModel != null) {
                foreach (ModelItem value in variantModel.Values) {
                    // Each item's Value must be non-null, because ToString is called on it
                    // directly.
                    Property property = new Property(value.Name, value.Key, value.Value.ToString());
                    _properties.Add(property.Name, property);
                }
            }
        }

        /// <summary>
        /// Compares two Variant. Every property of the first has to be found with the same value in the second
        /// </summary>
        /// <param name="a">First Variant</param>
        /// <param name="b">Second Variant</param>
        /// <returns>True if equal, else false</returns>
        public static bool operator ==(ModelVariant a, ModelVariant b) {
            try {
                // The casts to Object stop this from calling the overloaded operator again. Null
                // on either side gives false, so even null == null is false and null != null is
                // true.
                if ((Object)a == null || (Object)b == null)
                    return false;
            } catch (Exception) {
                return false;
            }
            // A property matches only if an entry with the same name and an equal value exists on
            // the right side.
            foreach (Property propertyA in a._properties.Values) {
                bool found = false;
                foreach (Property propertyB in b._properties.Values) {
                    if (propertyA.Name == propertyB.Name) {
                        if (propertyA.Value == propertyB.Value) {
                            found = true;
                            break;
                        }
                    }
                }
                if (found == false) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get the negated result from ==
        /// </summary>
        /// <param name="a">First variant</param>
        /// <param name="b">Second variant</param>
        /// <returns>false if equal, else true</returns>
        public static bool operator !=(ModelVariant a, ModelVariant b) {
            return !(a == b);
        }
    }
}

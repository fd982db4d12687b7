/*
 * Lets a host read back a builder's result as text or as an XML element.
 */
using System.Xml;

namespace ICSharpEventHandler.Interfaces {

    public interface IBuilder {

        string GetStringConent();

        XmlElement GetRootElement();

    }

}

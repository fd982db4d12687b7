/*
 * Extends IBuilder with paired introduce and finalize members for containers, labels, elements and
 * behaviours, plus property and restriction creation. Unlike IInterfaceBuilder, containers and
 * elements take only a class, with no id or model, and no layout, position or style members are
 * declared.
 */
namespace ICSharpEventHandler.Interfaces {

    public interface IAbstractInterfaceBuilder : IBuilder {

        void initializeInterface(string interfaceClass);

        void introduceContainer(string clazz);

        void finalizeContainer();

        void introduceLabel(string title, string description, string icon);

        void introduceLabel();

        void finalizeLabel();

        void introduceElement(string clazz);

        void finalizeElement();

        void introduceBehaviour(string trigger, string action);

        void finalizeBehaviour();

        void createProperties(string values, string names, string domain, string keys, string separator);

        void createProperty(string value, string name, string key, string converter);

        void createRestrictions(string values, string names, string domain, string keys, string separator);

        void createRestrictionProperty(string value, string name, string key, string converter);

        void initializeInterfaceFromXml(string interfaceOutText, string textModelOutText, string styleModelOutText);

    }

}

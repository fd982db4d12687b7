/*
 * Extends IBuilder with a fuller interface description than IAbstractInterfaceBuilder. Containers
 * and elements take an id, and layouts, positions and styles get their own introduce and finalize
 * pairs. Shortcut members create buttons and static or dynamic labels in one call, and an instance
 * can also start from XML text.
 */
namespace ICSharpEventHandler.Interfaces {

    public interface IInterfaceBuilder : IBuilder {

        void initializeInterface(string interfaceClass);

        void introduceContainer(string id, string clazz);

        void finalizeContainer();

        void introduceLayout(string clazz, string model);

        void finalizeLayout();

        void introduceElement(string id, string clazz, string model);

        void finalizeElement();

        void introduceBehaviour(string trigger, string action, bool @implicit);

        void finalizeBehaviour();

        void introducePosition(string model, string layout);

        void finalizePosition();

        void introduceStyle(string model, string layout);

        void finalizeStyle();

        void createProperties(string values, string names, string domain, string keys, string separator);

        void createProperty(string value, string name, string key, string converter);

        void createAbsoluteLayout();

        /// <summary>
        /// Takes the axis as a string, not as the Axis enumeration.
        /// </summary>
        void createFlowLayout(string axis, string direction, bool wrap);

        /// <summary>
        /// Takes twelve integers: rows and columns, then width and height pairs for min, pref, max,
        /// grow and over, so positional arguments are easy to misorder.
        /// </summary>
        void createGridLayout(int rows, int columns, int minWidth, int minHeight, int prefWidth, int prefHeight, int maxWidth, int maxHeight, int growWidth, int growHeight, int overWidth, int overHeight);

        void createAbsolutePosition(int row, int column, int width, int height, int spreadX, int spreadY);

        void introduceButton(string id, string label, string fontColor, string fontSize, string handler);

        void introduceStaticLabel(string id, string label, string fontColor, string fontSize);

        void introduceDynamicLabel(string id, string bind, string fontColor, string fontSize);

        void initializeInterfaceFromXml(string interfaceOutText, string textModelOutText, string styleModelOutText);

    }

}

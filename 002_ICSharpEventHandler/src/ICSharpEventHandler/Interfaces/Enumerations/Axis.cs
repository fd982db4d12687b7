/*
 * Names the two layout axes, X and Y.
 */
namespace ICSharpEventHandler.Interfaces.Enumerations {

    public enum Axis {
        X, Y
    }

}

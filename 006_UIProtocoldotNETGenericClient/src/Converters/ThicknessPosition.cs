/*
 * Names the four sides of a margin: left, right, top and bottom.
 */
namespace UIProtocol.dotNET.GenericClient.Converters
{
    public enum ThicknessPosition
    {
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace UIProtocol.dotNET.GenericClient.Converters
{
    /// <summary>
    /// Names the four sides of a Thickness.
    /// </summary>
    public enum ThicknessPossition
    {
        Left,
        Right,
        Top,
        Bottom
    }
}

namespace garrovex.UCH.UIProtocolUIPM.TelnoVan.Postprocessing
{
    /// <summary>
    /// This class is not implemented since it has not yet been important.
    /// </summary>
    public class Postprocessor
    {
    }
}

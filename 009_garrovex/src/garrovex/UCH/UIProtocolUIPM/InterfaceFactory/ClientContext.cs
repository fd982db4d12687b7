namespace garrovex.UCH.UIProtocolUIPM.InterfaceFactory
{
    // Provides information about requesting client - 
    /// used to generate customized content; e.g. preselection of GUI, ...
    public class ClientContext
    {
    }
}

/*
 * Declares two read-only strings, Type and ClientClass, for implementers to supply.
 */
namespace UIProtocol.dotNET.GenericClient.Interfaces
{
    public interface IElementSetInfo
    {
        string Type { get; }
        string ClientClass { get; }
    }
}

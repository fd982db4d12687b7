/*
 * Enumerates the lifecycle states of the UIPM, with Starting as zero.
 */
namespace UIProtocol
{
    public enum UIPMStatus { Starting = 0, Started, Stopped, Unknown };
}

/*
 * Lists the four kinds of update a model change can request.
 */
namespace EventProtocolCommunicator.EventHandlingAPI
{
    public enum ModelUpdateType
    {
        partial,
        complete,
        persistent,
        invalidate
    }
}

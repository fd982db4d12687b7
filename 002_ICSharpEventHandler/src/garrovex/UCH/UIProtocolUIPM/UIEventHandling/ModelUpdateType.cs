/*
 * Lists the update kinds that model-update overloads accept as a ModelUpdateType argument.
 */
namespace garrovex.UCH.UIProtocolUIPM.UIEventHandling {
    public enum ModelUpdateType {
        complete, partial, invalidate, persistent, socket_update
    }

}

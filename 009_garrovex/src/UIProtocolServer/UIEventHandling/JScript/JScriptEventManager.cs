/*
 * Declares an empty internal class with no members or behaviour.
 */
namespace UIProtocolServer.UIEventHandling.JScript
{
    class JScriptEventManager
    {
    }
}

/*
 * Declares an empty internal class with no members or behaviour.
 */
using ICSharpEventHandler.Interfaces.custom;

namespace UIProtocolServer.UIEventHandling
{
    class JScriptFactory
    {
    }
}

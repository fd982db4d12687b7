/*
 * Thrown when an interface document yields no interface class attribute.
 */
using System;

namespace garrovex.UCH.UIProtocolUIPM.InterfaceFactory
{
    public class InterfaceBuilderNoInterfaceClassException : Exception
    {
        public InterfaceBuilderNoInterfaceClassException(string message)
            : base(message) { }
    }
}

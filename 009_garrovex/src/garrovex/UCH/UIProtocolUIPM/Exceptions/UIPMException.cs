using System;

namespace garrovex.UCH.UIProtocolUIPM.Exceptions
{
    /// <summary>
    /// UIPM base exception, other exceptions should inherit from this exception
    /// </summary>
    public class UIPMException : Exception
    {
        public UIPMException(string message)
            : base(message)
        {
        }
    }
}

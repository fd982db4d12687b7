using System.Collections.Generic;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    /// <summary>
    /// Named alias of Dictionary with no members of its own.
    /// </summary>
    public class Map<TA, TK> : Dictionary<TA, TK>
    {

    }
}

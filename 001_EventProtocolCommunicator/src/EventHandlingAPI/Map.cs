/*
 * A Dictionary subclass that adds nothing, used as the map type.
 */
using System.Collections.Generic;

namespace EventProtocolCommunicator.EventHandlingAPI
{
    public class Map<TKey, TValue> : Dictionary<TKey, TValue>
    {

    }
}

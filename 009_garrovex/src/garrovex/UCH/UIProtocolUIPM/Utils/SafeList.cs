using System.Collections.Generic;

namespace garrovex.UCH.UIProtocolUIPM.Utils
{
    /// <summary>
    /// A list whose Add may be called from several client threads at once.
    /// </summary>
    public class SafeList<T> : List<T>
    {
        public SafeList(int capacity) : base(capacity)
        {
        }

        public new void Add(T item)
        {
            lock (this)
            {
                base.Add(item);
            }
        }
    }
}

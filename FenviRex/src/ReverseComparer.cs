using System.Collections.Generic;

namespace FenviRex
{
    /// <summary>
    /// Orders items in the reverse of their natural order, so the greatest comes first.
    /// </summary>
    public class ReverseComparer<T> : IComparer<T>
    {
        private readonly IComparer<T> _cmp = Comparer<T>.Default;

        public int Compare(T x, T y)
        {
            return _cmp.Compare(y, x);
        }
    }
}

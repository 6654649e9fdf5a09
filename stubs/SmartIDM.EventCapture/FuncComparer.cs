// Stand-in for SmartIDM.EventCapture.FuncComparer, which LANBEREX.BLE.Mobile uses to order its sorted sets: a
// comparer that calls the given function. Written from its callers; not the library's code.
using System;
using System.Collections.Generic;

namespace SmartIDM.EventCapture
{
    public class FuncComparer<T> : IComparer<T>
    {
        private readonly Func<T, T, int> _compare;

        public FuncComparer(Func<T, T, int> compare)
        {
            _compare = compare;
        }

        public int Compare(T x, T y)
        {
            return _compare(x, y);
        }
    }
}

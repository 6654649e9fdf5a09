/*
 * Treats two doubles as equal when their difference is strictly below the tolerance's magnitude,
 * so 1.0 and 1.1 are equal at -0.2.
 */
using System;

namespace Pelnoro
{
    public static class DoubleExtensions
    {
        public static bool EqualsWithinTolerance(this double val1, double val2, double tolerance)
        {
            if (Math.Abs(val1 - val2) < Math.Abs(tolerance))
            {
                return true;
            }
            return false;
        }
    }
}

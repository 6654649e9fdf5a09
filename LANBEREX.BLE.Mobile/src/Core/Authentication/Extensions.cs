/*
 * Splits an array into consecutive chunks; WriteAppCertificate sends certificates in 240-byte
 * chunks.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Authentication
{
    public static class Extensions
    {
        public static IEnumerable<T[]> Split<T>(this T[] arr,int size)
        {
            // The loop yields Length / size + 1 chunks. For example, 500 bytes split at 240 give
            // chunks of 240, 240 and 20.
            for (var i=0; i < arr.Length / size + 1; i++)
            {
                yield return arr.Skip(i * size).Take(size).ToArray();
            }
        }
    }
}

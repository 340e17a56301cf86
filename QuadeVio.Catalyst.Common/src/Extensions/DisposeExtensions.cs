/*
 * Lets a possibly null disposable be disposed in one call: as an extension method it can be
 * invoked on a null reference, and it calls Dispose only when the object exists.
 */
using System;

namespace QuadeVio.Catalyst.Extensions
{
    public static class DisposeExtensions
    {
        /// <summary>
        /// Simple disposal wrapper
        /// </summary>
        /// <param name="obj"></param>
        public static void NullSafeDispose(this IDisposable obj)
        {
            if (obj != null)
            {
                obj.Dispose();
            }
        }
    }
}

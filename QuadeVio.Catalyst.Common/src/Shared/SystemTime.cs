/*
 * Returns the current UTC time, or the result of UtcDateTime when that delegate is set, so the
 * clock can be replaced.
 */
using System;
namespace QuadeVio.Catalyst.Shared
{
    public static class SystemTime
    {
        public static Func<DateTime> UtcDateTime;

        public static DateTime UtcNow => UtcDateTime?.Invoke() ?? DateTime.UtcNow;
    }
}

/*
 * Unwraps nullable DateTime and TimeSpan values, falling back first to the supplied default and
 * then to the type's MinValue.
 */
using System;

namespace QuadeVio.Catalyst.Extensions
{
    public static class NullableExtensions
    {
        public static DateTime Value(this DateTime? dateTime, DateTime? @default = default(DateTime?))
        {
            // A supplied default is used only when dateTime is null; with neither a value nor a
            // default, the result is DateTime.MinValue.
            return dateTime.GetValueOrDefault(@default ?? DateTime.MinValue);
        }

        public static TimeSpan Value(this TimeSpan? timeSpan, TimeSpan? @default = default(TimeSpan?))
        {
            return timeSpan.GetValueOrDefault(@default ?? TimeSpan.MinValue);
        }
    }
}

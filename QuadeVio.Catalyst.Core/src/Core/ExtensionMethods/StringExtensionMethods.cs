/*
 * Adds a string extension that parses a Guid and returns null instead of throwing.
 */
using System;

namespace QuadeVio.Catalyst.Core.ExtensionMethods
{
    public static class StringExtensionMethods
    {
        public static Guid? ToGuid(this string text)
        {
            var result = Guid.Empty;
            // TryParse returns false for null or malformed text, so "abc" yields null.
            if (Guid.TryParse(text, out result))
                return result;
            return null;
        }
    }
}

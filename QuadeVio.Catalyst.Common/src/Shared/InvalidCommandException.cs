/*
 * Defines an exception for invalid commands, with the three usual constructors so it can carry a
 * message and an inner cause.
 */
using System;

namespace QuadeVio.Catalyst.Shared
{
    public class InvalidCommandException : Exception
    {
        public InvalidCommandException() : base() { }

        public InvalidCommandException(string message) : base(message) { }

        public InvalidCommandException(string message, Exception innerException) : base(message, innerException) { }

    }
}

/*
 * Base for the command types. It holds the send-to-server flag and the checks that the subclasses'
 * Validate methods call. Each check throws InvalidCommandException on failure instead of returning
 * a result.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public abstract class BaseCommand
    {
        /// <summary>
        /// Starts true; a subclass that sets it false in its constructor marks itself as not to be
        /// sent to the server.
        /// </summary>
        protected bool SendToServer = true;
        public bool ShouldSendToServer { get {return SendToServer; } set {SendToServer = value; } }

        protected void ValidateGuid(Guid value)
        {
            if (value == Guid.Empty)
            {
                throw new InvalidCommandException("Guid not valid");
            }
        }

        protected void ValidateString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidCommandException("String not valid");
            }
        }

        /// <summary>
        /// Passes only when object1 sorts strictly after object2, so equal values also throw; a
        /// null object1 throws NullReferenceException.
        /// </summary>
        protected void ValidateGreaterThan(IComparable object1, IComparable object2)
        {
            if (object1.CompareTo(object2) <= 0)
            {
                throw new InvalidCommandException("object1 is less than or equal object2");
            }
        }
    }
}

/*
 * Provides a helper that runs an action and discards any exception it throws, plus two
 * message-only exception types for upgrade and remote-wipe conditions.
 */
using System;

namespace QuadeVio.Catalyst.Shared
{
    public class Exceptions
    {
        /// <summary>
        /// Catches every Exception, so the caller can't tell whether the action finished. A null
        /// action also ends silently.
        /// </summary>
        public static void IgnoreException(Action action)
        {
            try{
                action.Invoke();
            }catch (Exception){
                //igonre!
            }
        }

        public class UpgradeException : Exception
        {
            public UpgradeException(string message) : base(message){}
        }

        public class RemoteWipeException : Exception
        {
            public RemoteWipeException(string message) : base(message){}
        }
    }
}

/*
 * EventArgs subtype carrying one Target, which is read-only after construction.
 */
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class TargetArgs : EventArgs
    {
        public TargetArgs(Target target)
        {
            Target = target;
        }

        public Target Target { get; private set; }
    }
}

/*
 * Event arguments carrying either a list of behaviors or a single target.
 */
using QuadeVio.Catalyst.Domain;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Events
{
    public class MomentaryArgs : EventArgs
    {
        public MomentaryArgs(IList<Behavior> behaviors)
        {
            Behaviors = behaviors;
        }

        public IList<Behavior> Behaviors { get; set; }
    }

    public class TargetArgs : EventArgs
    {
        public TargetArgs(Target target)
        {
            Target = target;
        }

        /// <summary>
        /// Private setter, so the target is fixed at construction. TargetMomentaryArgs lets
        /// handlers replace its target.
        /// </summary>
        public Target Target { get; private set; }
    }

    public class TargetMomentaryArgs: EventArgs
    {
        public TargetMomentaryArgs(Target target)
        {
            Target = target;
        }

        public Target Target { get; set; }
    }
}

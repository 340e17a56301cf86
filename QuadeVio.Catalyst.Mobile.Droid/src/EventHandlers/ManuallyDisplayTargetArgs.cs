/*
 * Carries an array of targets; the array reference is stored as passed.
 */
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Mobile.Droid.EventHandlers
{
    public class ManuallyDisplayTargetArgs
    {
        public ManuallyDisplayTargetArgs(Target[] target)
        {
            Target = target;
        }

        public Target[] Target { get; private set; }
    }
}

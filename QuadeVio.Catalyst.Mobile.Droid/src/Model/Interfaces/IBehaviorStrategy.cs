/*
 * Defines a strategy that loads the behavior fragment chosen by a BehaviorFragment value, and
 * declares FrequencyButtonKind to tell Target buttons from Behavior buttons; both enums sit in the
 * parent Model namespace, which the interface reaches without a using.
 */
using QuadeVio.Catalyst.Mobile.Droid.EventHandlers;
using QuadeVio.Catalyst.Mobile.Droid.Model.Assessments;

namespace QuadeVio.Catalyst.Mobile.Droid.Model.Interfaces
{
    public interface IBehaviorStrategy
    {
        void LoadFragment(BehaviorFragment type);
    }
}

namespace QuadeVio.Catalyst.Mobile.Droid.Model
{
    public enum BehaviorFragment
    {
        Frequency,
        Duration,
        Momentary,
        PartialInterval,
        Rate,
        Event
    }

    public enum FrequencyButtonKind
    {
        Target,
        Behavior
    }
}

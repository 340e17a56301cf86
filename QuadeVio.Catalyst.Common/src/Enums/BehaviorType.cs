/*
 * Lists the ways a behavior can be recorded, such as frequency, duration or rate.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum BehaviorType
    {

        Frequency,

        Duration,

        Momentary,

        PartialInterval,

        Rate
    }
}

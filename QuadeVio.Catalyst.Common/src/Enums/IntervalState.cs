/*
 * Lists the states of an interval recording, from Intial to Complete.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum IntervalState
    {
        Intial,

        Observe,

        Record,

        Stop,

        Complete

    }
}

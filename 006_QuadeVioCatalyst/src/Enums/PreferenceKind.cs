/*
 * Numbers the preference assessment formats from 1 to 5.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum PreferenceKind
    {

        SingleItem = 1,

        PairedChoice = 2,

        DirectObservation = 3,

        MultipleWith = 4,

        MultipleWithout = 5
    }
}

/*
 * Numbers the preference assessment formats from 1 to 5. Single, Pair, MultiResp and MultiBlock
 * are other names for four of them; MultiEffort follows as 6.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum PreferenceKind
    {

        SingleItem = 1,

        PairedChoice = 2,

        DirectObservation = 3,

        MultipleWith = 4,

        MultipleWithout = 5,

        // Single runs the SingleItemFragment.
        Single = SingleItem,

        // Pair runs the PairedChoice task.
        Pair = PairedChoice,

        // MultiResp runs MultiChoice with withReplacement true.
        MultiResp = MultipleWith,

        // MultiBlock runs MultiChoice with withReplacement false.
        MultiBlock = MultipleWithout,

        MultiEffort = 6
    }
}

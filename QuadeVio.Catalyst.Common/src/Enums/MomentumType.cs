/*
 * Names the momentum modes: intermixed, suggested and multiple-scored, then the random, check,
 * continuous, repeated and miscellaneous modes as 3 to 7.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum MomentumType
    {
        Intermixed,

        Suggested,

        MultipleScored,

        Random = 3,

        MomentumCheck = 4,

        Continuous = 5,

        Repeated = 6,

        Miscellaneous = 7
    }
}

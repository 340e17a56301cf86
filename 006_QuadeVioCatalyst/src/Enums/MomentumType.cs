/*
 * Names the three momentum modes: intermixed, suggested and multiple-scored.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum MomentumType
    {
        Intermixed,

        Suggested,

        MultipleScored
    }
}

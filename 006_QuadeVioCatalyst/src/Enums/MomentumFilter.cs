/*
 * Chooses whether to show only active items or all of them.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum MomentumFilter
    {
        Active,

        All,
    }
}

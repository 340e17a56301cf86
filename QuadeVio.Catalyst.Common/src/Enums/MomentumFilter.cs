/*
 * Chooses whether to show only active items or all of them. The maintenance filters follow as 2
 * and 3.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum MomentumFilter
    {
        Active,

        All,

        AllMaintenance = 2,

        MaintenaceLevel = 3,
    }
}

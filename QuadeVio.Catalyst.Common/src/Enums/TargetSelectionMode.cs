/*
 * Lists three rotation modes: random, weighted by performance, and ordered. The two Weighted
 * names are other names for the last two.
 */
namespace QuadeVio.Catalyst.Enums
{
    /// <summary>
    /// Defines behavior of target rotation
    /// </summary>
    public enum TargetSelectionMode
    {

        Random,

        PerformanceWeight,

        Ordered,

        // TeachingService.PickTarget picks by Target.Weight (remaining and incorrect trials).
        WeightedLeastFrequent = PerformanceWeight,

        // TeachingService.PickTarget picks the target after the last one in list order.
        WeightedMostRecentlyUsedHandicap = Ordered
    }
}

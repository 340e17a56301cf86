/*
 * Lists three rotation modes: random, weighted by performance, and ordered.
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

        Ordered
    }
}

/*
 * Tracks the progress of a functional analysis. Completed is fixed at 3, so the values are 0, 1
 * and 3, and 2 matches nothing.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum FAStatus
    {
        /// <summary>
        /// FA is not yet in progress
        /// </summary>
        Ready,

        /// <summary>
        /// FA is currently in progress
        /// </summary>
        InProgress,

        /// <summary>
        /// FA was completed
        /// </summary>
        Completed = 3,
    }
}

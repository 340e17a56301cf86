/*
 * Lists the stages a target passes through, from Ready through treatment, baseline and mastery to
 * Closed.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum TargetStatus
    {
        /// <summary>
        /// Available for use
        /// </summary>
		Ready,

		InTreatment,

		OnHold,

		InBaseline,

		Baselined,

		Mastered,

        InMaintenance,

		NeedsReopened,

		Closed
    }
}

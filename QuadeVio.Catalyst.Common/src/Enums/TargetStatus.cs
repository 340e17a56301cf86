/*
 * Lists the stages a target passes through, from Ready through treatment, baseline and mastery to
 * Closed. Acquisition, InAcquisition, Active, Baseline and Maintenance are other names for existing
 * stages; the later stages are numbered from 9.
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

		Closed,

        // Status 1 is shown as "Target", and session groups count targets with Status = 1.
        Acquisition = InTreatment,

        // ProgramService loads InAcquisition targets where TeachingService loads Acquisition.
        InAcquisition = InTreatment,

        // Status 3 is shown as "Baseline".
        Baseline = InBaseline,

        // The same stage without the "In", as with Baseline; maintenance targets are momentum
        // targets, and TargetStatusHelper.IsMomentum counts 6.
        Maintenance = InMaintenance,

        // The targets being taught: trial data is fetched and trial sheets are shown for these.
        Active = InTreatment,

        ActiveProbe = 10,

        InGeneralization = 11,

        MasteredInMaintenance = 12,

        MasteredInMaintenanceDTP = 13,

        Maintain = 15,

        MassTrial = 16,

        MassGuidance = 17,

        // IntervalScheduleFragment lists a teaching session's interval targets by it: the targets being taught.
        Running = InTreatment,

        Probe = 19
    }
}

/*
 * Numbers the four kinds of session from 1 to 4. DTT and AllTargets are other names for Teaching;
 * the later kinds are numbered from 5.
 */
namespace QuadeVio.Catalyst.Enums
{
	public enum SessionKind
	{
		/// <summary>
		/// default 
		/// </summary>
		Teaching = 1,

		Baseline = 2,

		Maintenance = 3,

		Momentum = 4,

		// TargetAccuracyStrategy filters prompt codes by DTT, Baseline and Maintenance where
		// TeachingService loads targets by Teaching, Baseline and Maintenance.
		DTT = Teaching,

		// The "All Targets" playlist uses the session group id "Teaching".
		AllTargets = Teaching,

		Acquisition = 5,

		Generalization = 6,

		Probe = 7,

		DTP = 8,

		MassTrial = 9,

		Guidance = 10,

		StaffBaseline = 11,

		Session = 12
	}
}

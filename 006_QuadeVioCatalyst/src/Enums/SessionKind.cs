/*
 * Numbers the four kinds of session from 1 to 4.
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

		Momentum = 4
	}
}

/*
 * Numbers the kinds of target from 1. The value 13 is skipped, so the values run from 1 to 12 and
 * then 14 and 15.
 */
namespace QuadeVio.Catalyst.Enums
{
	public enum TargetKind
	{
        DTT = 1,

        JumpTo = 2,

        TaskAnalysis = 3,

		Duration = 4,
		
		Frequency = 5,

        Toileting = 6,

		Fluency = 7,

		Quantity = 8,

		Anecdotal = 9,

		Echoic = 10,

        Interval = 11,

		Momentary = 12,

		GroupedFrequency = 14,

		ConditionalDiscrimination = 15
    }
}

/*
 * Numbers the kinds of target from 1. The value 13 is skipped, so the values run from 1 to 12 and
 * then 14 and 15. Discrete, Accuracy, CondDis, Task, Rate and Percentage are other names for
 * existing kinds; the later kinds are numbered from 16.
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

		ConditionalDiscrimination = 15,

        // Repository.GetDataSummaryForTarget sums it with CondDis as discrete trials.
        Discrete = DTT,

        // Shown with TargetAccuracyStrategy, which records the same TargetData as Discrete.
        Accuracy = DTT,

        // Repository.GetDataSummaryForTarget sums it with Discrete as discrete trials.
        CondDis = 2,

        // Past data lists it as "Today's TA Data".
        Task = TaskAnalysis,

        // Shown with TargetRateStrategy, which records fluency data.
        Rate = Fluency,

        // Past data lists it as "Recent Quantity Data".
        Percentage = Quantity,

        // TeachingService pulls momentum targets of this kind: the discrete-trial targets, scored on the accuracy screen.
        Target = DTT,

        PromptLevel = 17,

        Reinforcer = 18,

        Performance = 19,

        VerbalPerformance = 20,

        Count = 21,

        Sit = 22,

        Prosody = 23,

        Standard = 24,

        GroupMultipleTrials = 25,

        AccuracyGSA = 26,

        NotSet = 27,

        Numeric = 28,

        Event = 29,

        BIP = 30,

        MultipleChoice = 31,

        TallyOnly = 32,

        SkillAcquisition = 33
    }
}

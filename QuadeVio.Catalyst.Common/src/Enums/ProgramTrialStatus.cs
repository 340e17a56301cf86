/*
 * Names two program trial states that TargetRateStrategy compares with a target's Status. They
 * are numbered apart from TargetStatus so that no target status matches them by accident.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum ProgramTrialStatus
    {
        NotSupported = 100,

        CorrectIndependent = 101
    }
}

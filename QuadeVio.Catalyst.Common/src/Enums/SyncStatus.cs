/*
 * Numbers the stages of a client sync from 1 to 7, ending in Complete or Error.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum SyncStatus
    {
        None = 1,

        InProgress = 2,

        Connection = 3,

        SuccesfulResult = 4,

        DataSaved = 5,

        Complete = 6,

        Error = 7
    }
}

/*
 * Names four transmission states, each fixed to an int from 1 to 4.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum TransmissionStatus: int
    {
        /// <summary>
        /// No member is 0, so a default value matches none of them.
        /// </summary>
        Queued=1,
        Syncing=2,
        Error=3,
        Success=4    
    }
}

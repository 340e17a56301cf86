/*
 * Lists transmission states starting at 1, so zero matches no member.
 */
namespace QuadeVio.Catalyst.Domain
{
    public enum TransmissionStatus
    {
        Queued = 1,
        Syncing = 2,
        Error = 3,
        Success = 4
    }
}

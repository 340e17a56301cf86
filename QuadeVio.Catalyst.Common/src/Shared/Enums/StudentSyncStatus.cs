/*
 * Tracks a queued learner download, stored as the StudentSyncQueue row's Status: new, queued,
 * downloading, downloaded.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum StudentSyncStatus
    {
        New,

        Queued,

        Downloading,

        Downloaded
    }
}

/*
 * Names two values of the SyncingQueue State field in the spelling the repository uses. That field
 * is written with SyncState, so new_record is SyncState.Pending and syncing is SyncState.Syncing.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum SyncQueueState
    {
        new_record = QuadeVio.Catalyst.RealmDomain.SyncState.Pending,

        syncing = QuadeVio.Catalyst.RealmDomain.SyncState.Syncing
    }
}

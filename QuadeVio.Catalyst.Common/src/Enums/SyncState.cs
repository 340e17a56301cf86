/*
 * Tracks a learner's SyncingQueue row, stored as its State int: pending, queued, syncing, complete
 * or error. It sits in the RealmDomain namespace, which is where SyncingQueue looks for it.
 */
namespace QuadeVio.Catalyst.RealmDomain
{
    public enum SyncState
    {
        Pending,

        Queued,

        Syncing,

        Complete,

        Error
    }
}

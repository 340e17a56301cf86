/*
 * Lists an item's place in syncing, from new through queued and syncing to error or success.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum SyncingStatus
    {
        None,

        New,

        Queued,

        Syncing,

        Error,

        Success
    }
}

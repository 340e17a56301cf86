/*
 * Says whether a learner sync adds the learner (a full sync) or fetches only what changed. Sync is
 * another name for Add.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum StudentSyncAction
    {
        Add,
        DeltaSync,

        // StudentSyncService's full Sync is the path that adds the learner to the user.
        Sync = Add
    }
}

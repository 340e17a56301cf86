namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum StudentSyncAction
    {
        Add,
        DeltaSync
    }
}

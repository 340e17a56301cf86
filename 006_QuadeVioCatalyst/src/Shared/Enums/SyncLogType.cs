namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum SyncLogType
    {
        Org,
        Student,
        SasToken
    }
}

/*
 * Names the kind of a sync log row, stored as an int beside the organization or learner id.
 * Default, LastIpadSync and StudentTargets are other names for the organization and learner logs.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum SyncLogType
    {
        Org,
        Student,
        SasToken,

        // Both are kept under the organization id.
        Default = Org,
        LastIpadSync = Org,

        // Read under the learner id for the learner's last sync date, which the learner sync
        // writes as Student.
        StudentTargets = Student
    }
}

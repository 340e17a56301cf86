/*
 * Stores a teaching session for a student case and a portal user as a Realm object, with a UTC
 * start time, an optional end time and a deletion flag. The constructor stores each Guid id as a
 * string.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class TeachingSessions : RealmObject
    {
        public TeachingSessions(Guid teachingSessionId, Guid studentCaseId, Guid portalUserId, DateTimeOffset startDateTimeUTC, DateTimeOffset? endDateTimeUTC, bool isDeleted)
        {
            TeachingSessionId = teachingSessionId.ToString();
            StudentCaseId = studentCaseId.ToString();
            PortalUserId = portalUserId.ToString();
            StartDateTimeUTC = startDateTimeUTC;
            EndDateTimeUTC = endDateTimeUTC;
            IsDeleted = isDeleted;
        }

        public TeachingSessions()
        {
        }

        [PrimaryKey]
        public string TeachingSessionId { get; set; }
        public Student Student { get; set; }
        public string StudentCaseId { get; set; }
        public User PortalUser { get; set; }
        public string PortalUserId { get; set; }
        public DateTimeOffset StartDateTimeUTC { get; set; }
        /// <summary>
        /// Nullable, so a null end time passed to the constructor stays null. The Student and
        /// PortalUser links are never set by the constructor.
        /// </summary>
        public DateTimeOffset? EndDateTimeUTC { get; set; }
        public bool IsDeleted { get; set; }
    }
}

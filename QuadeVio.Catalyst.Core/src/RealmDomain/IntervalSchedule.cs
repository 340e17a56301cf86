/*
 * Persists a recurring recording schedule for a student case in a Realm database, holding
 * durations as whole seconds and foreign keys as GUID strings beside Realm links to Student,
 * Organization and Site. The full constructor fills only the string keys and leaves the three link
 * properties null. It also turns a null siteId into an empty string through Nullable ToString. All
 * setters are public, so any caller can change a stored schedule inside a Realm write transaction.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    public class IntervalSchedule : RealmObject
    {
        public IntervalSchedule( Guid intervalScheduleId, Guid studentCaseId, string name, int intervalInSeconds, int recordDurationInSeconds, bool autoStart, int? stopAfter, bool playSound, DateTimeOffset dateLastUpdated, bool isDeleted, Guid organizationId, Guid? siteId)
        {
            IntervalScheduleId = intervalScheduleId.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            IntervalInSeconds = intervalInSeconds;
            RecordDurationInSeconds = recordDurationInSeconds;
            AutoStart = autoStart;
            StopAfter = stopAfter;
            PlaySound = playSound;
            DateLastUpdated = dateLastUpdated;
            IsDeleted = isDeleted;
            OrganizationId = organizationId.ToString();
            SiteId = siteId.ToString();
        }

        /// <summary>
        /// Default constructor.  This is needed for frameworks like FluentAssertions (used in tests).
        /// </summary>
        [Preserve]
        public IntervalSchedule()
        {
        }

        /// <summary>
        /// Realm primary key; the constructor stores the Guid in its default hyphenated string
        /// form.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string IntervalScheduleId { get; set; }

        [Preserve]
        public Student Student { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Preserve]
        public int IntervalInSeconds { get; set; }

        [Preserve]
        public int RecordDurationInSeconds { get; set; }

        [Preserve]
        public bool AutoStart { get; set; }

        /// <summary>
        /// Null when the constructor receives no stopAfter value; unlike the other counts it is a
        /// nullable int.
        /// </summary>
        [Preserve]
        public int? StopAfter { get; set; }

        [Preserve]
        public bool PlaySound { get; set; }

        [Preserve]
        public DateTimeOffset DateLastUpdated { get; set; }

        [Preserve]
        public bool IsDeleted { get; set; }

        [Preserve]
        public Organization Organization { get; set; }

        [Preserve]
        public string OrganizationId { get; set; }

        [Preserve]
        public Site Site { get; set; }

        [Preserve]
        public string SiteId { get; set; }
    }
}

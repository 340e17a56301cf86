/*
 * Persists a student's preference settings as a Realm object, with ids kept as Guid strings and
 * its items held in a list that Realm manages. The full constructor copies each setting, and the
 * nullable second and count values stay null when they are not supplied.
 */
using System;
using System.Collections.Generic;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.Assessments
{
    [Preserve(AllMembers = true, Conditional = false)]
    public class Preference : RealmObject
    {
        public Preference(Guid preferenceId, Guid studentCaseId, string name, string definition, int kind, int measurement, int? sessionDurationSeconds, int? maxIntervalSeconds, int? numberOfSessions, bool allowOverride, bool archived, DateTimeOffset dateLastUpdated)
        {
            // Guids are stored in their default hyphenated string form, so lookups by PreferenceId
            // must use that same formatting.
            PreferenceId = preferenceId.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;
            Definition = definition;
            Kind = kind;
            Measurement = measurement;
            SessionDurationSeconds = sessionDurationSeconds;
            MaxIntervalSeconds = maxIntervalSeconds;
            NumberOfSessions = numberOfSessions;
            AllowOverride = allowOverride;
            Archived = archived;
            DateLastUpdated = dateLastUpdated;
        }

        // parameterless constructor is needed for the Realm framework
        [Preserve]
        public Preference() { }


        [Preserve]
        [PrimaryKey]
        public string PreferenceId { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }

        /// <summary>
        /// The constructor fills only StudentCaseId, so this link stays null until it is assigned.
        /// </summary>
        [Preserve]
        public Student Student { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Preserve]
        public string Definition { get; set; }

        [Preserve]
        public int Kind { get; set; }

        [Preserve]
        public int Measurement { get; set; }

        [Preserve]
        public int? SessionDurationSeconds { get; set; }

        [Preserve]
        public int? MaxIntervalSeconds { get; set; }

        [Preserve]
        public int? NumberOfSessions { get; set; }

        [Preserve]
        public bool AllowOverride { get; set; }

        [Preserve]
        public bool Archived { get; set; }

        /// <summary>
        /// IsDeleted is not a constructor parameter, so new preferences start with it false,
        /// independent of Archived.
        /// </summary>
        [Preserve]
        public bool IsDeleted { get; set; }
        [Preserve]
        public DateTimeOffset DateLastUpdated { get; set; }

        /// <summary>
        /// Realm requires to-many lists to be getter-only, so items are added to this list rather
        /// than the list being replaced.
        /// </summary>
        [Preserve]
        public IList<PreferenceItem> PreferenceItems { get; }
    }

}

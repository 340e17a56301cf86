/*
 * Realm object for one item of a preference assessment, linked to a preference and a student.
 */
using Realms;
using System;

namespace QuadeVio.Catalyst.RealmDomain.Assessments
{
    [Preserve(AllMembers = true)]
    public class PreferenceItem : RealmObject
    {
        /// <summary>
        /// Converts each Guid to its string form, because the id properties are strings. The
        /// Preference and Student links are left unset.
        /// </summary>
        public PreferenceItem(Guid prefernceItemId, Guid preferenceId, Guid studentCaseId, string name, bool isDeleted, DateTimeOffset dateLastUpdated)
        {
            this.PreferenceItemId = prefernceItemId.ToString();
            this.PreferenceId = preferenceId.ToString();
            this.StudentCaseId = studentCaseId.ToString();
            this.Name = name;
            this.IsDeleted = isDeleted;
            this.DateLastUpdated = dateLastUpdated;
        }

        /// <summary>
        /// Parameterless constructor kept for the Realm library, which creates objects itself when
        /// reading. It leaves every property at its default.
        /// </summary>
        [Preserve]
        public PreferenceItem()
        {

        }

        [PrimaryKey]
        [Preserve]
        public string PreferenceItemId { get; set; }

        [Preserve]
        public string PreferenceId { get; set; }

        /// <summary>
        /// These link objects are set separately from the matching id strings, so nothing here
        /// keeps the two in step.
        /// </summary>
        [Preserve]
        public Preference Preference { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }

        [Preserve]
        public Student Student { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Indexed]
        [Preserve]
        public bool IsDeleted { get; set; }

        [Preserve]
        public DateTimeOffset DateLastUpdated { get; set; }
    }
}

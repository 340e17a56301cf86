/*
 * Defines a Realm-persisted record tied to one Student, holding a name, definition, integer kind
 * and measurement codes, optional timing limits, and archive and deletion flags.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
    public class VPreference : RealmObject
    {
        public VPreference()
        {
        }
        
        /// <summary>
        /// Carries no PrimaryKey attribute, so Realm does not enforce uniqueness of this id and
        /// duplicates can coexist.
        /// </summary>
        public string PreferenceId { get; set; }
        public Student Student { get; set; }
        public string Name { get; set; }
        public string Definition { get; set; }
        public int Kind { get; set; }
        public int Measurement { get; set; }
        public int? SessionDurationSeconds { get; set; }
        public int? MaxIntervalSeconds { get; set; }
        public int? NumberOfSessions { get; set; }
        public bool AllowOverride { get; set; }
        public bool Archived { get; set; }
        public bool IsDeleted { get; set; }
        public DateTimeOffset DateLastUpdated { get; set; }
        public int ItemCount { get; set; }
    }
}

/*
 * Stores a session group as a Realm object. The constructor turns Guid ids into strings and copies
 * the weekday run flags and session settings, and Realm later reloads rows through the empty
 * constructor. Rows are found by the string primary key, and deletion is marked by a flag rather
 * than by removing the row.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    [Preserve(AllMembers = true)]
    public class SessionGroup : RealmObject
    {
        public SessionGroup(Guid sessionGroupId,
            Guid studentCaseId,
            string name,
            bool runMonday,
            bool runTuesday,
            bool runWednesday,
            bool runThursday,
            bool runFriday,
            bool runSaturday,
            bool runSunday,
            bool automatic,
            int targetSelectionMode,
            int correctionTrials,
            int momentumProbes,
            int momentumType,
            bool lockSessionSettings,
            Guid maintenanceLevelToPullFrom,
            Guid? excludeTargetsFromMaintenaceLevel,
            bool isDeleted)
        {
            // Ids are kept as Guid strings, so lookups by id must compare against the same default
            // ToString form, a lowercase hyphenated value.
            SessionGroupId = sessionGroupId.ToString();
            StudentCaseId = studentCaseId.ToString();
            Name = name;

            // Each weekday has its own flag, so any mix of days, including none, can be stored.
            RunMonday = runMonday;
            RunTuesday = runTuesday;
            RunWednesday = runWednesday;
            RunThursday = runThursday;
            RunFriday = runFriday;
            RunSaturday = runSaturday;
            RunSunday = runSunday;

            Automatic = automatic;
            TargetSelectionMode = targetSelectionMode;
            CorrectionTrials = correctionTrials;
            MomentumProbes = momentumProbes;
            MomentumType = momentumType;
            LockSessionSettings = lockSessionSettings;

            MaintenanceLevelToPullFrom = maintenanceLevelToPullFrom.ToString();
            // Calling ToString on a nullable Guid that has no value does not throw, so a missing
            // exclusion id is accepted here.
            ExcludeTargetsFromMaintenaceLevel = excludeTargetsFromMaintenaceLevel.ToString ();
            IsDeleted = isDeleted;
        }

        /// <summary>
        /// Realm needs this parameterless constructor to create objects when reading them back from
        /// the database.
        /// </summary>
        [Preserve]
        public SessionGroup()
        {
        }

        /// <summary>
        /// Realm requires the primary key to be unique, so adding a second group with the same id
        /// fails unless the write asks to update.
        /// </summary>
        [PrimaryKey, Preserve]
        public string SessionGroupId { get; set; }

        [Preserve]
        public string StudentCaseId { get; set; }

        [Preserve]
        public string Name { get; set; }

        [Preserve]
        public bool RunMonday { get; set; }

        [Preserve]
        public bool RunTuesday { get; set; }

        [Preserve]
        public bool RunWednesday { get; set; }

        [Preserve]
        public bool RunThursday { get; set; }

        [Preserve]
        public bool RunFriday { get; set; }

        [Preserve]
        public bool RunSaturday { get; set; }

        [Preserve]
        public bool RunSunday { get; set; }

        [Preserve]
        public bool Automatic { get; set; }

        [Preserve]
        public int TargetSelectionMode { get; set; }

        [Preserve]
        public int CorrectionTrials { get; set; }

        [Preserve]
        public int MomentumProbes { get; set; }

        [Preserve]
        public int MomentumType { get; set; }

        [Preserve]
        public bool LockSessionSettings { get; set; }

        [Preserve]
        public string MaintenanceLevelToPullFrom { get; set; }

        [Preserve]
        public string ExcludeTargetsFromMaintenaceLevel { get; set; }

        /// <summary>
        /// Indexed so that queries filtering on this flag can use the index.
        /// </summary>
        [Indexed, Preserve]
        public bool IsDeleted { get; set; }
    }
}

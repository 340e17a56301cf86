/*
 * Holds a student's chosen programs, maintenance settings and session settings as Realm lists
 * under the student case id, with add and update methods for each list. Each update method
 * searches its list for an existing entry and either changes that entry in place or appends a new
 * one, so callers can use it as an upsert. On a managed object these methods change stored data,
 * so Realm requires them to run inside a write transaction.
 */
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Core.RealmDomain;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    /// <summary>
    /// The programs, session settings and maintenance settings chosen for a student, kept between sessions.
    /// </summary>
    public class TeachingState : RealmObject
    {
        public TeachingState()
        {
        }

        /// <summary>
        /// The student case id is the primary key, so the store holds one state per student case.
        /// </summary>
        public TeachingState(string studentCaseId)
        {
            StudentCaseId = studentCaseId;
        }

        [PrimaryKey]
        public string StudentCaseId { get; set; }

        /// <summary>
        /// Getter-only, as Realm expects for list properties; entries are changed through the
        /// methods below.
        /// </summary>
        public IList<SelectedProgram> Programs { get; }

        public IList<SelectedMaintenanceSettings> MaintenanceSettings { get; }

        public IList<SelectedSessionSettings> SessionSettings { get; }

        public void AddProgram(string sessionGroupId, string name, bool selected)
        {
            Programs.Add(new SelectedProgram(sessionGroupId, name, selected));
        }

        public void UpdateProgram(string sessionGroupId, string name, bool selected)
        {
            // The lookup matches on both group and name, so a program with the same group but a
            // new name is appended as a new entry, not renamed; when there are duplicates, only
            // the first is changed.
            var program = Programs.FirstOrDefault(x => x.SessionGroupId == sessionGroupId && x.Name == name);
            if (program == null)
            {
                AddProgram(sessionGroupId, name, selected);
                return;
            }

            program.Name = name;
            program.Selected = selected;
        }

        public void AddMaintenanceSetting(string id, bool isDefault, bool allMaintenance, string[] selectedLevels)
        {
            MaintenanceSettings.Add(new SelectedMaintenanceSettings(id, isDefault, allMaintenance, selectedLevels));
        }

        public void UpdateMaintenanceSetting(string id, bool isDefault, bool allMaintenance, string[] selectedLevels)
        {
            // Keyed on the maintenance group id alone; only the first match is updated.
            var setting = MaintenanceSettings.FirstOrDefault(x => x.MaintenanceGroupId == id);
            if (setting == null)
                AddMaintenanceSetting(id, isDefault, allMaintenance, selectedLevels);
            else
                setting.Update(isDefault, allMaintenance, selectedLevels);
        }

        public void AddSessionSetting(string sessionGroupId, int momentumType, int targetSelectionMode, int correctionTrials, bool autoAdvance,
            int numberMomentumProbes, bool momentumProbes, bool massTrials, bool stickyPrograms, int sessionKind, bool isDefaultOption)
        {
            SessionSettings.Add(new SelectedSessionSettings(sessionGroupId, momentumType, targetSelectionMode, correctionTrials, autoAdvance,
                numberMomentumProbes, momentumProbes, massTrials, stickyPrograms, sessionKind, isDefaultOption));
        }

        public void UpdateSessionSetting(string sessionGroupId, int momentumType, int targetSelectionMode, int correctionTrials, bool autoAdvance,
            int numberMomentumProbes, bool momentumProbes, bool massTrials, bool stickyPrograms, int sessionKind, bool isDefaultOption)
        {
            // Keyed on the session group id alone, unlike programs, so each group keeps one
            // session setting that is updated field by field.
            var setting = SessionSettings.FirstOrDefault(x => x.SessionGroupId == sessionGroupId);
            if (setting == null)
                AddSessionSetting(sessionGroupId, momentumType, targetSelectionMode, correctionTrials, autoAdvance,
                    numberMomentumProbes, momentumProbes, massTrials, stickyPrograms, sessionKind, isDefaultOption);
            else
                setting.Update(momentumType, targetSelectionMode, correctionTrials, autoAdvance,
                    numberMomentumProbes, momentumProbes, massTrials, stickyPrograms, sessionKind, isDefaultOption);
        }
    }
}

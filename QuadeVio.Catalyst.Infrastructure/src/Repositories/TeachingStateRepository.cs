/*
 * Loads and changes the per-student TeachingState kept in the Realm database configured by
 * CatalystDB. GetState finds the state by student case id. Each Add or Update method opens a Realm
 * and runs the matching TeachingState method inside a Write transaction, since Realm only allows
 * changes to managed objects within one, and Save upserts a whole state. The editing rules live in
 * TeachingState; these methods only supply the transaction. Every method logs and swallows
 * exceptions, so a failed write shows up only in the log.
 */
using Realms;
using Serilog;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TeachingStateRepository
    {
        /// <summary>
        /// Captured once at construction; each method opens its own Realm instance from it.
        /// </summary>
        RealmConfiguration config;

        public TeachingStateRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TeachingState GetState(Guid studentCaseId)
        {
            try
            {
                // The key is the case Guid in string form, so there is one state per student case;
                // Find returns null when none has been saved yet, as does a logged failure.
                var id = studentCaseId.ToString();
                return Realm.GetInstance(config).Find<TeachingState>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving teaching state");
            }
            return null;
        }

        public void AddProgam(TeachingState state, string sessionGroupId, string name, bool selected)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Write commits when the lambda returns and rolls back if it throws, and the
                    // exception then reaches the catch below.
                    realm.Write(() =>
                                {
                                  state.AddProgram(sessionGroupId, name, selected);
                                });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error adding programs");
            }
        }

        public void AddSessionSetting(TeachingState state, string sessionGroupId, int momentumType, int targetSelectionMode, int correctionTrials, bool autoAdvance,
            int numberMomentumProbes, bool momentumProbes, bool massTrials, bool stickyPrograms, int sessionKind, bool isDefaultSetting)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                                {
                                    // Arguments are passed on unchanged in parameter order, so a
                                    // new setting has to be added to both this signature and the
                                    // TeachingState method.
                                    state.AddSessionSetting(sessionGroupId, momentumType, targetSelectionMode, correctionTrials, autoAdvance, numberMomentumProbes, momentumProbes,
                                        massTrials, stickyPrograms, sessionKind, isDefaultSetting);
                                });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating session setting");
            }
        }

        public void AddMaintenanceSetting(TeachingState state, string maintId, bool isDefault, bool allMaintenance, string[] selectedLevels)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // SelectedLevels is handed on as given; how it combines with
                        // allMaintenance is decided inside TeachingState.
                        state.AddMaintenanceSetting(maintId, isDefault, allMaintenance, selectedLevels);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating maintenance setting");
            }
        }

        public void UpdateMaintenanceSetting(TeachingState state, string maintGroupId, bool isDefault, bool allmaintenance, string[] selectedLevels)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // The setting is identified by maintGroupId; what happens when no setting
                        // has that id is left to TeachingState.
                        state.UpdateMaintenanceSetting(maintGroupId, isDefault, allmaintenance, selectedLevels);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating maintenance");
            }
        }

        public void UpdateSessionSetting(TeachingState state, string sessionGroupId, int momentumType, int targetSelectionMode, int correctionTrials, bool autoAdvance,
                    int numberOfProbes, bool momentumProbes, bool massTrials, bool stickyPrograms, int sessionKind, bool isDefaultSetting)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // NumberOfProbes occupies the same position that numberMomentumProbes
                        // takes in AddSessionSetting.
                        state.UpdateSessionSetting(sessionGroupId, momentumType, targetSelectionMode, correctionTrials, autoAdvance, numberOfProbes, momentumProbes, massTrials, stickyPrograms,
                                sessionKind, isDefaultSetting);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating state");
            }
        }

        public void UpdateProgam(TeachingState state, string sessionGroupId, string name, bool selected)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                                {
                                    state.UpdateProgram(sessionGroupId, name, selected);
                                });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error adding programs");
            }
        }

        public void Save(TeachingState state)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                                {
                                  // With true, Add replaces a stored state with the same student
                                  // case key rather than failing.
                                  realm.Add(state, true);
                                });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving state");
            }
        }
    }
}

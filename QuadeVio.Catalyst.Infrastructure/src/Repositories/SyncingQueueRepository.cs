/*
 * Keeps one Realm SyncingQueue record per student, stored under the student case id as a string.
 * Each mutating method opens a Realm instance from the stored configuration, finds the record by
 * key and calls the record's own method inside a write transaction, disposing the instance when
 * the method ends. A missing record is skipped without a log entry. The query methods filter on
 * Selected, OnDevice, State and organization, copy the results into lists and leave their instance
 * open. No exception leaves any method: failures are logged and give an empty list, null or no
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Core.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog;
using Student = QuadeVio.Catalyst.RealmDomain.Student;
using SyncingQueue = QuadeVio.Catalyst.RealmDomain.SyncingQueue;
namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class SyncingQueueRepository
    {
        /// <summary>
        /// Realm configuration from CatalystDB, captured once so every instance opened here targets
        /// the same database.
        /// </summary>
        RealmConfiguration config;

        public SyncingQueueRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// The Guid is turned into the string key the record is stored under. A student with no
        /// record is ignored silently, as in every mutating method below.
        /// </summary>
        public void StartSyncing(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                // The using declaration disposes the instance when the method returns, after the
                // write has committed. The record is not handed out, so nothing outlives the
                // instance.
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<QuadeVio.Catalyst.RealmDomain.SyncingQueue>(id);

                if (queue != null)
                {
                    // Changes to an object held by Realm are only allowed inside Write, which
                    // commits them as a single transaction.
                    realm.Write(() =>
                    {
                        queue.StartSyncing();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error starting");
            }
        }

        /// <summary>
        /// Runs the record's ToggleSelection inside a write. GetStudentsToQueue, GetSelected and
        /// GetStudentsToSync all filter on the record's Selected flag.
        /// </summary>
        public void ToggleSelection(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<QuadeVio.Catalyst.RealmDomain.SyncingQueue>(id);

                if (queue != null)
                {
                    realm.Write(() =>
                    {
                        queue.ToggleSelection();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing student");
            }
        }

        public void CompleteSyncing(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<QuadeVio.Catalyst.RealmDomain.SyncingQueue>(id);

                if (queue != null)
                {
                    realm.Write(() =>
                    {
                        // An exception from CompleteSyncing is printed and rethrown. Throwing out
                        // of the Write delegate rolls the transaction back, so no partial change
                        // is kept, and the outer catch then logs the error.
                        try
                        {
                            queue.CompleteSyncing();
                        }
                        catch (Exception e)
                        {
                            System.Console.WriteLine(e);
                            throw;
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error completing");
            }
        }

        public void RemoveUser(Guid studentCaseId, Guid userId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var student = realm.Find<QuadeVio.Catalyst.RealmDomain.SyncingQueue>(id);

                if (student != null)
                {
                    realm.Write(() =>
                    {
                        student.RemoveUser(userId);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error remove user");
            }
        }

        /// <summary>
        /// Counterpart of RemoveUser, with the same key lookup. AddUser runs on the record inside a
        /// write, and GetStudentsOnDevice later matches users against AssignedUsers.
        /// </summary>
        public void AssignUser(Guid studentCaseId, Guid userId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var student = realm.Find<SyncingQueue>(id);

                if (student != null)
                {
                    realm.Write(() =>
                    {
                        student.AddUser(userId);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error assigning user");
            }
        }

        /// <summary>
        /// Returns the on-device records of one organization that list the user in AssignedUsers,
        /// newest Timestamp first. Both ids are converted to strings to match the record's fields.
        /// </summary>
        public IList<SyncingQueue> GetStudentsOnDevice(Guid organizationId, Guid userId)
        {
            try
            {
                var id = organizationId.ToString();
                var portalUserId = userId.ToString();

                var realm = Realm.GetInstance(config);
                // The organization and OnDevice filters and the ordering run in the Realm query.
                // ToList copies the matches, and the user filter after it runs in memory over that
                // list, so the Timestamp order is kept.
                var list = realm.All<SyncingQueue>().Where(x => x.OrganizationId == id && x.OnDevice == true)
                    .OrderByDescending(x => x.Timestamp).ToList();

                var query = list.Where(x => x.AssignedUsers.Contains(portalUserId)).ToList();

                return query;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting queue items");
            }

            return new List<SyncingQueue>();
        }

        /// <summary>
        /// Selected records still in the new_record state, most recently updated first.
        /// </summary>
        public IList<SyncingQueue> GetStudentsToQueue()
        {
            try
            {
                // State is compared as an int, so the enum value is cast into a local before the
                // query is built.
                int newState = (int) Shared.Enums.SyncQueueState.new_record;

                var realm = Realm.GetInstance(config);
                var list = realm.All<SyncingQueue>().Where(x => x.Selected == true && x.State == newState)
                    .OrderByDescending(x => x.LastUpdateDate).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting students to queue");
            }

            return new List<SyncingQueue>();
        }

        /// <summary>
        /// Selected records that are on the device, in any state and any organization.
        /// </summary>
        public IList<SyncingQueue> GetSelected()
        {
            try
            {
                var realm = Realm.GetInstance(config);
                var list = realm.All<SyncingQueue>().Where(x => x.Selected == true && x.OnDevice == true)
                    .OrderByDescending(x => x.LastUpdateDate).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting queue items");
            }

            return new List<SyncingQueue>();
        }

        /// <summary>
        /// Records in the syncing state across all organizations, most recently updated first.
        /// </summary>
        public IList<SyncingQueue> GetStudentsCurrentlySyncing()
        {
            try
            {
                int syncState = (int) Shared.Enums.SyncQueueState.syncing;

                var realm = Realm.GetInstance(config);
                var list = realm.All<SyncingQueue>().Where(x => x.State == syncState)
                    .OrderByDescending(x => x.LastUpdateDate).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting queue items");
            }

            return new List<SyncingQueue>();
        }

        /// <summary>
        /// Selected records of one organization in any state. currentOrgId must already be in the
        /// string form stored on the record, because no conversion happens here.
        /// </summary>
        public IList<SyncingQueue> GetStudentsToSync(string currentOrgId)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                var list = realm.All<SyncingQueue>().Where(x => x.Selected == true && x.OrganizationId == currentOrgId)
                    .OrderByDescending(x => x.LastUpdateDate).ToList();

                return list;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting queue items");
            }

            return new List<SyncingQueue>();
        }

        /// <summary>
        /// Hands the message to the record's ErrorSyncing inside a write. The using block here
        /// disposes the instance at the same point as the using declarations elsewhere.
        /// </summary>
        public void ErrorSyncing(Guid studentCaseId, string message)
        {
            try
            {
                var id = studentCaseId.ToString();
                using (var realm = Realm.GetInstance(config))
                {
                    var queue = realm.Find<SyncingQueue>(id);
                    if (queue != null)
                    {
                        realm.Write(() =>
                        {
                            queue.ErrorSyncing(message);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing");
            }
        }

        public void QueueSyncing(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<SyncingQueue>(id);

                if (queue != null)
                {
                    realm.Write(() =>
                    {
                        queue.QueueSyncing();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing");
            }
        }

        /// <summary>
        /// Returns the Realm record itself, or null when it is missing or the lookup fails.
        /// </summary>
        public SyncingQueue GetById(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                // Left open, because a Realm object read through a disposed instance could no
                // longer be used by the caller.
                var realm = Realm.GetInstance(config);

                return realm.Find<SyncingQueue>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving queue");
            }

            return null;
        }

        /// <summary>
        /// Runs the record's RemoveStudent inside a write, with AddStudent below as its
        /// counterpart.
        /// </summary>
        public void RemoveStudent(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<SyncingQueue>(id);

                if (queue != null)
                {
                    realm.Write(() =>
                    {
                        queue.RemoveStudent();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error changing queue status");
            }
        }

        public void AddStudent(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<SyncingQueue>(id);

                if (queue != null)
                {
                    realm.Write(() =>
                    {
                        queue.AddStudent();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error changing queue status");
            }
        }

        /// <summary>
        /// Upserts the record: true makes Add replace any object with the same primary key. Unlike
        /// StudentRepository.Save, a failure is only logged, so the caller cannot tell the save
        /// failed.
        /// </summary>
        public void Save(SyncingQueue syncingQueue)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() => realm.Add(syncingQueue, true));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving queue");
            }
        }

        /// <summary>
        /// Runs the record's UpdateSyncDate inside a write; a missing record is skipped.
        /// </summary>
        public void UpdateSyncDate(Guid studentCaseId)
        {
            try
            {
                var id = studentCaseId.ToString();
                using var realm = Realm.GetInstance(config);

                var queue = realm.Find<SyncingQueue>(id);

                if (queue != null)
                {
                    realm.Write(() =>
                    {
                        queue.UpdateSyncDate();
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error starting");
            }
        }
    }
}

/*
 * Stores behaviours for a student case in two separate stores. Domain Behavior rows go through
 * positional SQL statements sent via AppSingleton.Repository. RealmDomain Behavior objects go to a
 * Realm database opened with the configuration captured at construction. Writing through one path
 * does not change the other. Most methods catch and log their own failures and return null, zero
 * or nothing, so a caller cannot tell a failure from an empty result.
 */
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class BehaviorRepository
    {
        /// <summary>
        /// Read once from CatalystDB.Instance in the constructor, and every Realm instance in this
        /// class is opened with it.
        /// </summary>
        private RealmConfiguration config;

        public BehaviorRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// An exception is logged and turned into null, so a null result may also mean the read
        /// failed.
        /// </summary>
        public Behavior Get(Guid id)
        {
            try 
            {
            return AppSingleton.Repository.Get<Behavior>(id);
            }
            catch (Exception ex)
            {
				Log.Error(ex, "Failed to get behavior from database");
                return null;
            }
        }

        public void ResetBehaviorData()
        {
            // The statement has no WHERE clause, so FrequencyCount becomes 0 on every Behavior row
            // across all cases. Errors are not caught here.
            AppSingleton.Repository.BatchQueryResetBehaviorDailyData("UPDATE Behavior set FrequencyCount = 0");
        }

        public void Delete(Guid behaviorId)
        {
            try
            {
            string query = "delete from Behavior where Id = ?";
            AppSingleton.Repository.BatchQuery(query, behaviorId);
            }
            catch (Exception ex)
            {
				Log.Error(ex, "Error deleting  behavior");
            }
        }

        public void Update(Behavior behavior)
        {
            try
            {
                // Arguments bind to the ? markers by position, so Id goes last to match the WHERE
                // clause. StudentCaseId is not in the SET list and keeps its created value.
                string query = "UPDATE Behavior set Name = ?, DataType = ?, Definition = ?,IsDeleted = ?, Archived = ?,  FrequencySortOrder = ?  WHERE Id = ?";
                AppSingleton.Repository.BatchQuery(query,
                                                   behavior.Name,
                                                   behavior.DataType,
                                                   behavior.Definition,
                                                   behavior.IsDeleted,
                                                   behavior.Archived,
                                                   behavior.FrequencySortOrder,
                                                   behavior.Id);
            }
            catch (Exception ex)
            {
				Log.Error(ex, "Error updating behavior");
            }
        }

        public void Create(Behavior behavior)
        {
            try
            {
                // The eight arguments follow the column list in order, and a reordered argument
                // could land in the wrong column.
                string sql = "INSERT INTO Behavior(Id, StudentCaseId, Name, DataType, Definition, IsDeleted, Archived, FrequencySortOrder)VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql,
                                                       behavior.Id,
                                                       behavior.StudentCaseId,
                                                       behavior.Name,
                                                       behavior.DataType,
                                                       behavior.Definition,
                                                       behavior.IsDeleted,
                                                       behavior.Archived,
                                                       behavior.FrequencySortOrder);
            }
            catch (Exception ex)
            {
				Log.Error(ex, "Error creating behavior");
            }
        }

        public IList<Behavior> GetBehaviors(Guid studentCaseId)
        {
            // Archived rows are excluded, but rows with IsDeleted set are not. The in-memory
            // OrderBy after the SQL ORDER BY means the .NET string comparer decides the final
            // order. This method has no try block.
            return AppSingleton.Repository.Session.Query<Behavior>("select * from Behavior where Archived = 0 AND StudentCaseId = ? order by Name", false, studentCaseId).OrderBy(x => x.Name).ToList();
        }

        public QuadeVio.Catalyst.RealmDomain.Behavior GetById(string id)
        {
            try
            {
                // The instance is left open so the returned live object stays readable. Find gives
                // null when no object has this primary key.
                var realm = Realm.GetInstance(config);
                return realm.Find<QuadeVio.Catalyst.RealmDomain.Behavior>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting behavior");
            }

            return null;
        }

        /// <summary>
        /// Counts only Realm behaviours, not SQL rows, and 0 also follows a logged failure.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Behavior>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Behavior log count failed");
            }

            return 0;
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Behavior behavior)
        {
            try
            {
                // Add with update set to true inserts the object or replaces the stored one with
                // the same primary key. The write commits when the lambda returns.
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(behavior, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving behavior");
            }
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Behavior behavior)
        {
            try
            {
                // Remove changes the database, so it runs inside a write transaction, and any
                // failure is only logged.
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(behavior);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting behavior");
            }
        }


    }
}

/*
 * Keeps consequences for a student case along two separate paths. Domain Consequence rows, keyed
 * by Id, go through SQL statements via AppSingleton.Repository. RealmDomain Consequence objects go
 * to a Realm database opened with the configuration captured at construction. Each method catches
 * and logs its own failure, so callers get null, zero or no effect instead of an exception.
 */
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class ConsequenceRepository
    {
        /// <summary>
        /// Taken from CatalystDB.Instance when the repository is built, and used for every Realm
        /// instance below.
        /// </summary>
        private RealmConfiguration config;

        public ConsequenceRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid consequenceId)
        {
            try
            {
                // Only the SQL row is removed; any Realm copy of the consequence stays.
                string query = "delete from Consequence where Id = ?";
                AppSingleton.Repository.BatchQuery(query, consequenceId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting consequence");
            }
        }

        public void Update(QuadeVio.Catalyst.Domain.Consequence consequence)
        {
            try
            {
                // Arguments bind by position, so Id comes last for the WHERE clause. StudentCaseId
                // is set at creation and never updated here.
                string query = "UPDATE Consequence set Name = ?, Definition = ?,IsDeleted = ?, Archived = ?  WHERE Id = ?";
                AppSingleton.Repository.BatchQuery(query,
                                                   consequence.Name,
                                                   consequence.Definition,
                                                   consequence.IsDeleted,
                                                   consequence.Archived,
                                                   consequence.Id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating consequence");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Consequence consequence)
        {
            try
            {
                // The six values follow the column list. Unlike Update, Id and StudentCaseId lead
                // here.
                string sql = "INSERT INTO Consequence(Id, StudentCaseId, Name, Definition, IsDeleted, Archived)VALUES(?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql,
                                                       consequence.Id,
                                                       consequence.StudentCaseId,
                                                       consequence.Name,
                                                       consequence.Definition,
                                                       consequence.IsDeleted,
                                                       consequence.Archived);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating consequence");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.Consequence GetById(string id)
        {
            try
            {
                // The instance stays open so the returned live object remains readable. Find gives
                // null when no object has this key, and a logged failure also gives null.
                var realm = Realm.GetInstance(config);
                return realm.Find<QuadeVio.Catalyst.RealmDomain.Consequence>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving consequence");
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for an empty Realm store and also after a logged failure.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Consequence>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting consequence count");
            }

            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Consequence consequence)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Remove runs inside Write because it changes the database, and the instance
                    // is disposed when the using block ends.
                    realm.Write(() =>
                    {
                        realm.Remove(consequence);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing consequence");
            }
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Consequence consequence)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Add with update set to true inserts a new object or replaces the stored
                        // one with the same primary key, so saving twice with one id keeps a
                        // single object.
                        realm.Add(consequence, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving consequence");
            }
        }
    }
}

/*
 * Saves and removes conditions along two separate paths. Domain Condition rows, keyed by
 * ConditionId, go through positional SQL statements via AppSingleton.Repository. RealmDomain
 * Condition objects go to a Realm database opened with the configuration captured at construction.
 * Both namespaces are imported, so each Condition is written with its full namespace to pick the
 * right type.
 */
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class ConditionRepository
    {
        /// <summary>
        /// Read once from CatalystDB.Instance, and every Realm call in this class opens an instance
        /// with it.
        /// </summary>
        private RealmConfiguration config;

        public ConditionRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Update(QuadeVio.Catalyst.Domain.Condition condition)
        {
            // Unlike Delete, this has no try block, so a failed statement throws to the caller.
            // Arguments bind by position, with ConditionId last for the WHERE clause.
            string query = "UPDATE Condition set Name = ?, Abbreviation = ?,Definition = ?, SortOrder = ?, DateLastUpdated = ?, IsDeleted = ?  WHERE ConditionId = ?";
            AppSingleton.Repository.BatchQuery(query,
                                               condition.Name,
                                               condition.Abbreviation,
                                               condition.Definition,
                                               condition.SortOrder,
                                               condition.DateLastUpdated,
                                               condition.IsDeleted,
                                               condition.ConditionId);
        }

        public void Delete(Guid conditionId)
        {
            try
            {
                string query = "delete from Condition where ConditionId = ?";
                AppSingleton.Repository.BatchQuery(query, conditionId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting Condition");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Condition condition)
        {
            // This is also unguarded. The seven arguments follow the column list, so ConditionId
            // comes first here.
            string sql = "INSERT INTO Condition(ConditionId, Name, Abbreviation,  Definition, SortOrder,  DateLastUpdated, IsDeleted)VALUES(?, ?, ?, ?, ?, ?, ?)";
            AppSingleton.Repository.BatchQuery(sql,
                                                   condition.ConditionId,
                                                   condition.Name,
                                                   condition.Abbreviation,
                                                   condition.Definition,
                                                   condition.SortOrder,
                                                   condition.DateLastUpdated,
                                                   condition.IsDeleted);

        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Condition condition)
        {

            try
            {
                // Add with update set to true replaces an object with the same primary key instead
                // of failing. The write commits when the lambda returns, and the instance is
                // disposed after.
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(condition, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving condition");
            }
        }
        /// <summary>
        /// Counts only Realm conditions, and a logged failure also yields 0.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Condition>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Condition log count failed");
            }

            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Condition condition)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Removal changes the database, so it runs inside a write transaction; errors
                    // are logged and swallowed.
                    realm.Write(() =>
                    {
                        realm.Remove(condition);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing condition");
            }

        }

        /// <summary>
        /// Looks up by string primary key in an instance left open, so the returned live object
        /// stays readable. It returns null when nothing matches or the lookup fails.
        /// </summary>
        public QuadeVio.Catalyst.RealmDomain.Condition GetById(string id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<QuadeVio.Catalyst.RealmDomain.Condition>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving condition");
            }

            return null;
        }
    }
}

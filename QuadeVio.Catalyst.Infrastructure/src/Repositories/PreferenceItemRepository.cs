/*
 * Keeps preference items in the PreferenceItem SQL table, through statements sent to
 * AppSingleton.Repository.BatchQuery with Domain.Assessments.PreferenceItem, and in Realm as
 * RealmDomain.Assessments.PreferenceItem. There are two Delete methods: the Guid one removes the
 * SQL row, the other removes the Realm object, and neither touches the other store. Every method
 * logs and swallows exceptions, returning null or 0 where a value is expected.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using Realms;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class PreferenceItemRepository
    {
        /// <summary>
        /// Captured once in the constructor and used to open every Realm instance in this class.
        /// </summary>
        RealmConfiguration config;

        public PreferenceItemRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid preferenceItemId)
        {
            try
            {
                string sql = "delete from PreferenceItem where PreferenceItemId = ?";
                // This removes the row itself, whereas IsDeleted in Create and Update is only a
                // stored column.
                AppSingleton.Repository.BatchQuery(sql, preferenceItemId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting preference items");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Assessments.PreferenceItem preferenceItem)
        {
            try
            {
                string sql = "INSERT INTO PreferenceItem(PreferenceItemId, PreferenceId, StudentCaseId, Name, IsDeleted, " +
                " DateLastUpdated)" +
                "VALUES(?, ?, ?, ?, ?, ?)";
                // Six values for six columns, bound by position.
                AppSingleton.Repository.BatchQuery(sql, preferenceItem.PreferenceItemId, preferenceItem.PreferenceId, preferenceItem.StudentCaseId, 
                    preferenceItem.Name, preferenceItem.IsDeleted, preferenceItem.DateLastUpdated); 
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create preference items");
            }
        }

        public void Update(QuadeVio.Catalyst.Domain.Assessments.PreferenceItem preferenceItem)
        {
            try
            {
                string sql = "UPDATE PreferenceItem set Name = ?, IsDeleted = ?," +
                "DateLastUpdated = ? " +
                "WHERE  PreferenceItemId = ?";
                // Only Name, IsDeleted and DateLastUpdated change; PreferenceId and StudentCaseId
                // keep their values from Create, and PreferenceItemId is last to fill the WHERE
                // clause.
                AppSingleton.Repository.BatchQuery(sql, preferenceItem.Name, preferenceItem.IsDeleted, preferenceItem.DateLastUpdated, 
                    preferenceItem.PreferenceItemId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update preference items");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.Assessments.PreferenceItem Get(string id)
        {
            try
            {
                // The Realm instance stays open so the result is usable; null for an unknown id.
                return Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.Assessments.PreferenceItem>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting preference items");
            }
            return null;
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Assessments.PreferenceItem preferenceItem)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // update: true replaces a stored item with the same primary key.
                        realm.Add(preferenceItem, update: true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving preference item");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Counted before the using block disposes the instance.
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Assessments.PreferenceItem>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "PreferenceItem log count failed");
            }
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Assessments.PreferenceItem preferenceItem)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Remove needs a write transaction, so it runs in Write.
                        realm.Remove(preferenceItem);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting preference item");
            }
        }
    }
}

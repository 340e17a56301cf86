/*
 * Persists preferences both as rows of the Preference table, through SQL statements passed to
 * AppSingleton.Repository.BatchQuery, and as RealmDomain.Assessments.Preference objects in the
 * Realm opened with CatalystDB.Instance.Config. The SQL methods take Domain.Assessments.Preference
 * and the Realm methods take the Realm type, and no method writes to both. Each method logs any
 * exception and returns normally, with null or 0 for lookups and counts.
 */
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Databases;
using System.Linq;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class PreferenceRepository
    {
        /// <summary>
        /// Captured once in the constructor and used to open every Realm instance in this class.
        /// </summary>
        RealmConfiguration config;

        public PreferenceRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid preferenceId)
        {
            try
            {
                string sql = "delete from Preference where PreferenceId = ?";
                // Removes the row outright by PreferenceId; marking a preference deleted goes
                // through the IsDeleted column in Update.
                AppSingleton.Repository.BatchQuery(sql, preferenceId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error delete preference");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Assessments.Preference preference)
        {
            try
            {
                string sql = "INSERT INTO Preference(PreferenceId, StudentCaseId, Name, Definition, Kind, " +
                " Measurement,SessionDurationSeconds, AllowOverride, DateLastUpdated, IsDeleted, Archived, MaxIntervalSeconds, NumberOfSessions)" +
                "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                // Thirteen values in the column order of the INSERT; each ? is filled by position,
                // so the order of both lists must stay the same.
                AppSingleton.Repository.BatchQuery(sql, preference.PreferenceId, preference.StudentCaseId, preference.Name, preference.Definition, 
                    preference.Kind, preference.Measurement, preference.SessionDurationSeconds, preference.AllowOverride, 
                    preference.DateLastUpdated, preference.IsDeleted, preference.Archived, preference.MaxIntervalSeconds, preference.NumberOfSessions); 
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create preference");
            }
        }

        public void Update(QuadeVio.Catalyst.Domain.Assessments.Preference preference)
        {
            try
            {
                string sql = "UPDATE Preference set Name = ?, Definition = ?,Kind = ?, " +
                "Measurement = ?, SessionDurationSeconds = ?,  AllowOverride = ?,DateLastUpdated = ?, " +
                "IsDeleted = ?, Archived = ?, MaxIntervalSeconds = ?, NumberOfSessions = ?  " +
                "WHERE PreferenceId = ?";
                // Eleven SET values then PreferenceId for the WHERE clause, twelve in all;
                // StudentCaseId is not among them and keeps its value from Create.
                AppSingleton.Repository.BatchQuery(sql, preference.Name, preference.Definition, preference.Kind, preference.Measurement, 
                    preference.SessionDurationSeconds, preference.AllowOverride, preference.DateLastUpdated, preference.IsDeleted, 
                    preference.Archived, preference.MaxIntervalSeconds, preference.NumberOfSessions, preference.PreferenceId);
            }
            catch (Exception ex)
            {
               Log.Error(ex, "Error updating preference");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.Assessments.Preference GetById(string id)
        {
            try
            {
                // The instance stays open so the returned preference can be read; null when none
                // has this id.
                return Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.Assessments.Preference>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting preference");
            }
            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Counted before the using block disposes the instance.
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Assessments.Preference>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Preference log count failed");
            }
            return 0;
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Assessments.Preference preference)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // update: true replaces a stored preference with the same primary key.
                        realm.Add(preference, update: true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving preference");
            }
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Assessments.Preference preference)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Remove needs a write transaction, so it runs in Write.
                        realm.Remove(preference);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting preference");
            }
        }

    }
}

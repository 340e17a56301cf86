/*
 * Persists duration records, a number of seconds per target entry, in a Realm database and in a
 * SQL store reached through AppSingleton.Repository. GetById and Save open Realm from the
 * configuration read in the constructor, while Get, Update and Create run positional SQL keyed on
 * TargetDataId. Failures are logged and swallowed everywhere except Get, which lets query errors
 * escape to its caller.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Models.Read.Data;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.RealmDomain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TargetDurationDataRepository
    {
        /// <summary>
        /// Set once from CatalystDB.Instance.Config; both Realm methods depend on it.
        /// </summary>
        RealmConfiguration config;

        public TargetDurationDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetDurationData GetById(Guid id)
        {
            try
            {
                var uid = id.ToString();
                // The Guid is turned into its string form to match the Realm key; an unknown id
                // yields null, and so does any exception caught below.
                return Realm.GetInstance(config).Find<TargetDurationData>(uid);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                return null;
            }
        }

        public QuadeVio.Catalyst.Domain.RawData.TargetDurationData Get(Guid id)
        {
            // No exception handling here; an id with no matching row gives FirstOrDefault's
            // default instead of throwing.
            return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.TargetDurationData>("select * from TargetDurationData where TargetDataId = ?", false, new object[] { id }).FirstOrDefault();
        }
        public void Update(TargetDurationDataModel data)
        {
            try
            {
                var sql = "UPDATE TargetDurationData set DurationInSeconds = ?, TimeStampUtc = ?, TimeStampOffset = ? WHERE TargetDataId = ?";
                // Only the duration and timestamps are rewritten; the WHERE id is the last
                // argument because it binds to the last placeholder.
                AppSingleton.Repository.BatchQuery(sql, data.DurationInSeconds, data.TimeStampUtc, data.TimeStampOffset, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target duration data");
            }
        }



        public void Create(TargetDurationDataModel data)
        {
            try
            {
                var sql = "INSERT INTO TargetDurationData(TargetDataId, TargetId, TherapistId, TimeStampUtc, TimeStampOffset," +
                    "SessionKind, DurationInSeconds, LocationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
                // The seventh placeholder is DurationInSeconds and the eighth is LocationId, so
                // the argument list must keep that same order.
                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId,
                data.TherapistId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.DurationInSeconds, data.LocationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target duration data");
            }
        }

        public void Save(TargetDurationData data)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // An upsert: true replaces a stored object with the same primary key, and
                        // a new key is inserted.
                        db.Add(data, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving target data");
            }
        }
    }
}

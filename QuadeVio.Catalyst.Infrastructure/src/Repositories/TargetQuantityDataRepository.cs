/*
 * Persists quantity records, a single Quantity value per target entry, in both Realm and SQL.
 * GetById and Save open Realm from the configuration captured at construction, while Update, Get
 * and Create use AppSingleton.Repository with positional parameters keyed on TargetDataId. Get
 * does not catch errors; every other method logs failures and returns null or nothing.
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
    public class TargetQuantityDataRepository
    {
        /// <summary>
        /// Taken from CatalystDB once; shared by GetById and Save.
        /// </summary>
        RealmConfiguration config;

        public TargetQuantityDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetQuantityData GetById(Guid id)
        {
            try
            {
                var uid = id.ToString();
                // The string form of the Guid is the Realm key; null results from either a missing
                // key or a caught exception.
                return Realm.GetInstance(config).Find<TargetQuantityData>(uid);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                return null;
            }
        }

        public void Update(TargetQuantityDataModel data)
        {
            try
            {
                var sql = "UPDATE TargetQuantityData set Quantity = ?, TimeStampUtc = ?, TimeStampOffset = ? WHERE TargetDataId = ?";
                // Only Quantity and the timestamps change; TargetDataId, passed last, selects the
                // row, and an unknown id updates no rows.
                AppSingleton.Repository.BatchQuery(sql, data.Quantity, data.TimeStampUtc, data.TimeStampOffset, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target data");
            }
        }

		public QuadeVio.Catalyst.Domain.RawData.TargetQuantityData Get(Guid id)
		{
			// Errors propagate to the caller; no matching row gives FirstOrDefault's default.
			return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.TargetQuantityData>("select * from TargetQuantityData where TargetDataId = ?", false, new object[] { id }).FirstOrDefault();
		}

        public void Create(TargetQuantityDataModel data)
        {
            try
            {
                var sql = "INSERT INTO TargetQuantityData(TargetDataId, TargetId, TherapistId, TimeStampUtc, TimeStampOffset," +
                    "SessionKind, Quantity, LocationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
                // Eight values bind by position; Quantity fills the seventh placeholder and
                // LocationId the eighth.
                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId,
                data.TherapistId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.Quantity, data.LocationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target data");
            }
        }

        public void Save(TargetQuantityData data)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // With true, an object whose primary key already exists is overwritten
                        // rather than rejected.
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

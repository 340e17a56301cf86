/*
 * Stores fluency records, a duration together with a count, both through Realm and through SQL.
 * Realm access in GetById and Save uses the configuration read from CatalystDB in the constructor.
 * Get, Update and Create send positional SQL through AppSingleton.Repository, matching rows on
 * TargetDataId. Get alone lets exceptions reach the caller; the rest log them and carry on.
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
    public class TargetFluencyDataRepository
    {
        /// <summary>
        /// Fixed at construction; every Realm instance opened here comes from it.
        /// </summary>
        RealmConfiguration config;

        public TargetFluencyDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetFluencyData GetById(Guid id)
        {
            try
            {
                var uid = id.ToString();
                // Realm is searched with the string form of the Guid; both a missing object and a
                // caught exception give null.
                return Realm.GetInstance(config).Find<TargetFluencyData>(uid);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                return null;
            }
        }

		public QuadeVio.Catalyst.Domain.RawData.TargetFluencyData Get(Guid id)
		{
			// An empty result gives FirstOrDefault's default, while query errors are not caught.
			return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.TargetFluencyData>("select * from TargetFluencyData where TargetDataId = ?", false, new object[] { id }).FirstOrDefault();
		}


        public void Update(TargetFluencyDataModel data)
        {
            try
            {
                // DurationInSeconds and Count are always written together, so updating one
                // requires passing the current value of the other.
                var sql = "UPDATE TargetFluencyData set DurationInSeconds = ?, Count = ?, TimeStampUtc = ?, TimeStampOffset = ? WHERE TargetDataId = ?";
                AppSingleton.Repository.BatchQuery(sql, data.DurationInSeconds, data.Count, data.TimeStampUtc, data.TimeStampOffset, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target data");
            }
        }



        public void Create(TargetFluencyDataModel data)
        {
            try
            {
                var sql = "INSERT INTO TargetFluencyData(TargetDataId, TargetId, TherapistId, TimeStampUtc, TimeStampOffset," +
                    "SessionKind, DurationInSeconds, Count, LocationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)";
                // Nine values fill nine placeholders; DurationInSeconds is seventh and Count
                // eighth, as in the column list.
                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId,
                data.TherapistId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.DurationInSeconds, data.Count, data.LocationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target data");
            }
        }

        public void Save(TargetFluencyData data)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // True turns Add into an upsert keyed on the primary key, so saving the
                        // same record twice replaces it.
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

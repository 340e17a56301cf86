/*
 * Stores toileting records for a target in two places. Get, Create and Update use the SQL
 * ToiletData table, reached through AppSingleton.Repository and keyed by TargetDataId. GetById and
 * Save use TargetToiletData objects in a Realm database opened from the shared CatalystDB
 * configuration. Create, Update, GetById and Save catch and log any exception, so callers get no
 * signal of failure, while Get lets query errors reach the caller.
 */
using Realms;
using Serilog;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;
using System.Linq;
using QuadeVio.Catalyst.RealmDomain.RawData;
using QuadeVio.Catalyst.Models.Read.Data;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TargetToiletDataRepository
    {
        /// <summary>
        /// Captured once in the constructor and used for every Realm instance this class opens.
        /// </summary>
        RealmConfiguration config;

        public TargetToiletDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetToiletData GetById(Guid id)
        {

            try
            {
                // Realm keys these objects by the Guid's string form, so save and lookup must
                // produce the key the same way; Find returns null when nothing matches.
                var stringId = id.ToString();

                return Realm.GetInstance(config).Find<TargetToiletData>(stringId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                
            }
            return null;
        }

        public Domain.RawData.ToiletData Get(Guid id)
        {
            // Looks up by TargetDataId, not TargetId, and yields null when no row matches; errors
            // are not caught.
            return AppSingleton.Repository.Session.Query<Domain.RawData.ToiletData>("select * from ToiletData where TargetDataId = ?", false, id).FirstOrDefault();
        }

        public void Update(TargetToiletDataModel data)
        {
            try
            {
                // Only the void fields, duration, timestamps and abbreviation change; TargetId,
                // TherapistId, PromptCodeId, SessionKind and LocationId keep their inserted
                // values. Arguments must follow the SET order, with TargetDataId last.
                var sql = "UPDATE ToiletData set BmOn = ?, BmOff = ?, UriOn = ?, UriOff = ?, NoVoid = ?, Duration = ?, TimeStampUtc = ?, TimeStampOffset = ?,  Abbreviation = ? WHERE TargetDataId = ?";

                AppSingleton.Repository.BatchQuery(sql, data.BmOn, data.BmOff, data.UriOn, data.UriOff, data.NoVoid, data.Duration, data.TimeStampUtc, data.TimeStampOffset, data.Abbreviation, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target data");
            }
        }

        public void Create(TargetToiletDataModel data)
        {
            try
            {
                // The fifteen columns are paired with placeholders and arguments by position, so
                // any change must touch all three.
                var sql = "INSERT INTO ToiletData(TargetDataId, TargetId, TherapistId,  Abbreviation, PromptCodeId, TimeStampUtc, TimeStampOffset,SessionKind, BmOn, BmOff, UriOn, UriOff, NoVoid, Duration, LocationId)" +
                    $"VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId, data.TherapistId,
                    data.Abbreviation, data.PromptCodeId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.BmOn, 
                    data.BmOff, data.UriOn, data.UriOff, data.NoVoid, data.Duration, data.LocationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target data");
            }
        }

        public void Save(TargetToiletData data)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // With true, Add replaces a stored object with the same primary key
                        // instead of failing.
                        realm.Add(data,true);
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

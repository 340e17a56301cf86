/*
 * Reads and writes target data records through two separate paths: GetById and Save use a Realm
 * database whose configuration is taken from CatalystDB when the repository is built, and Get,
 * Update and Create issue SQL with positional parameters through AppSingleton.Repository. Get
 * returns a Domain.RawData class, while the Realm methods use a different class of the same name.
 * All methods except Get log and swallow their failures.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Models.Read.Data;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.RealmDomain.RawData;
using Realms;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TargetDataRepository
    {
        /// <summary>
        /// Shared by GetById and Save; captured once, so each call opens the same Realm.
        /// </summary>
        RealmConfiguration config;

        public TargetDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetData GetById(Guid id)
        {
            try
            {
                var uid = id.ToString();
                // The Guid becomes a string key first; null comes back both for an unknown key and
                // from the catch below.
                return Realm.GetInstance(config).Find<TargetData>(uid);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                return null;
            }
        }

        public QuadeVio.Catalyst.Domain.RawData.TargetData Get(Guid id)
        {
            // Here the Guid itself is the parameter, unlike GetById; errors are not caught, and an
            // empty result gives FirstOrDefault's default.
            return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.TargetData>("select * from TargetData where TargetDataId = ?", false, new object[] { id }).FirstOrDefault();
        }


        public void Update(TargetDataModel data)
        {
            try
            {
                var sql = "UPDATE TargetData set IndependentResponse = ?, TimeStampUtc = ?, TimeStampOffset = ? WHERE TargetDataId = ?";
                // Only IndependentResponse and the two timestamp columns change; TargetId, the
                // prompt fields and LocationId keep their stored values.
                AppSingleton.Repository.BatchQuery(sql, data.IndependentResponse, data.TimeStampUtc, data.TimeStampOffset, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target data");
            }
        }



        public void Create(TargetDataModel data)
        {
            try
            {
                var sql = "INSERT INTO TargetData(TargetDataId, TargetId,  TherapistId, TimeStampUtc, TimeStampOffset," +
                    "SessionKind, IndependentResponse, PromptCodeId, PromptCodeAbbrev, LocationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                // Ten values map to ten placeholders by position; for example, the eighth ? takes
                // PromptCodeId and the ninth takes PromptCodeAbbrev, matching the column list.
                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId,
                data.TherapistId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.IndependentResponse, data.PromptCodeId, data.PromptCodeAbbrev, data.LocationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target data");
            }
        }

        public void Save(TargetData data)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // With update set to true, an existing primary key is overwritten rather
                        // than rejected; an exception inside Write rolls the transaction back and
                        // is then logged below.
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

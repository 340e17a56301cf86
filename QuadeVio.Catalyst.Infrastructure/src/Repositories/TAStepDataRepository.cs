/*
 * Reads and writes step-level trial records in two stores. Create, Update and Get use the SQL
 * TAStepData table, reached through AppSingleton.Repository and keyed by DataId. GetById and Save
 * use Realm TAStepData objects in a Realm database opened from the shared CatalystDB
 * configuration. Create, Update, GetById and Save catch and log every exception, so a failed write
 * gives the caller no signal, while Get lets query errors reach the caller.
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
    public class TAStepDataRepository
    {
        /// <summary>
        /// Captured once at construction; every Realm instance this class opens is built from it.
        /// </summary>
        RealmConfiguration config;
        public TAStepDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Update(TAStepDataModel data)
        {
            try
            {
                // Only the correctness flag, abbreviation and timestamps change; StepId, TargetId,
                // TrialId and the other ids keep their inserted values. Placeholders bind by
                // position, so the argument order below must follow the SET list, with DataId last
                // for the WHERE clause.
                var sql = "UPDATE TAStepData set Correct = ?,  Abbreviation = ?,TimeStampUtc = ?, TimeStampOffset = ? WHERE DataId = ?";

                AppSingleton.Repository.BatchQuery(sql, data.Correct, data.Abbreviation, data.TimeStampUtc, data.TimeStampOffset, data.DataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update data");
                
            }
        }

        public Domain.RawData.TAStepData Get(Guid id)
        {
            // Yields null when no row has this DataId; a query failure is not caught here.
            return AppSingleton.Repository.Session.Query<Domain.RawData.TAStepData>("select * from TAStepData where DataId = ?", false, id).FirstOrDefault();
        }


        public void Create(TAStepDataModel data)
        {
            try
            {
                var sql = "INSERT INTO TAStepData(DataId, StepId, TargetId, Correct, TherapistId, LocationId, Abbreviation, TrialId, TimeStampUtc, TimeStampOffset)" +
                    $"VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(sql, data.DataId, data.StepId, data.TargetId, data.Correct, data.TherapistId, data.LocationId, data.Abbreviation, data.TrialId,
                    data.TimeStampUtc, data.TimeStampOffset);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating data");
            }
        }

        public TAStepData GetById(Guid id)
        {

            try
            {
                var stringId = id.ToString();

                // The Realm key is the Guid's string form, so saved objects must use the same
                // ToString format; Find returns null when no object has that key.
                return Realm.GetInstance(config).Find<TAStepData>(stringId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting data");

            }
            return null;
        }

        public void Save(TAStepData data)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // With true, Add replaces a stored object that has the same primary key
                        // instead of failing.
                        realm.Add(data,true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving data");
            }
        }
    }
}

/*
 * Handles echoic records, which carry Volume, Articulation, Intonation, Speed and Rhythm values,
 * in a Realm database and in a SQL store. GetById and Save go through Realm using a configuration
 * captured when the repository is built. Get, Create and Update use AppSingleton.Repository with ?
 * placeholders bound by position. Except for Get, each method logs its exceptions and returns
 * normally.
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
    public class TargetEchoicDataRepository
    {
        /// <summary>
        /// Captured from CatalystDB at construction and reused for every Realm instance this class
        /// opens.
        /// </summary>
        RealmConfiguration config;

        public TargetEchoicDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetEchoicData GetById(Guid id)
        {
            try
            {
                var uid = id.ToString();
                // The lookup key is id.ToString(); null means either no such object or a logged
                // exception.
                return Realm.GetInstance(config).Find<TargetEchoicData>(uid);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                return null;
            }
        }

		public QuadeVio.Catalyst.Domain.RawData.TargetEchoicData Get(Guid id)
		{
			// Errors propagate because there is no try/catch; an id with no row returns
			// FirstOrDefault's default.
			return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.TargetEchoicData>("select * from TargetEchoicData where TargetDataId = ?", false, new object[] { id }).FirstOrDefault();
		}


        public void Create(TargetEchoicDataModel data)
        {
            try
            {
                // Unlike the other target tables, LocationId comes seventh here, before the five
                // measure columns, and the arguments follow that order: twelve columns, twelve
                // placeholders, twelve values.
                var sql = "INSERT INTO TargetEchoicData(TargetDataId, TargetId, TherapistId, TimeStampUtc, TimeStampOffset," +
                    "SessionKind, LocationId, Volume, Articulation, Intonation, Speed, Rhythm)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId,
                data.TherapistId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.LocationId, data.Volume, data.Articulation, data.Intonation, data.Speed, data.Rhythm);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target echoic data");
            }
        }


        public void Update(TargetEchoicDataModel data)
        {
            try
            {
                // All five measures and both timestamps are overwritten together, so a caller must
                // supply every one of them, not just the field that changed.
                var sql = "UPDATE TargetEchoicData set Volume = ?, Articulation = ?, Intonation = ?, Speed = ?," +
                          "Rhythm = ?, TimeStampUtc = ?, TimeStampOffset = ? WHERE TargetDataId = ?";
                // Eight arguments for eight placeholders; TargetDataId is last to bind to the
                // WHERE clause.
                AppSingleton.Repository.BatchQuery(sql, data.Volume, data.Articulation, data.Intonation, data.Speed,
                                data.Rhythm, data.TimeStampUtc, data.TimeStampOffset, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target echoic data");
            }
        }


        public void Save(TargetEchoicData data)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // Passing true updates an existing object with the same primary key rather
                        // than throwing on the duplicate.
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

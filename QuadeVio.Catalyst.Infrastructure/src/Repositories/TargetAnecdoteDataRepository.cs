/*
 * Keeps anecdote records in two stores: GetById and Save work against a Realm database opened from
 * a configuration captured at construction, while Get, Update and Create send parameterized SQL
 * through the shared AppSingleton.Repository. The two sides use different classes with the same
 * name, so a record read from one store is not the type the other store's methods take. Every
 * method except Get catches and logs its own exceptions, so callers get null or nothing instead of
 * an error.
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
    public class TargetAnecdoteDataRepository
    {
        /// <summary>
        /// Read once in the constructor; every Realm call on this instance opens its database from
        /// this same configuration.
        /// </summary>
        RealmConfiguration config;

        public TargetAnecdoteDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public TargetAnecdoteData GetById(Guid id)
        {
            try
            {
                // The Realm key is the Guid's string form; Find gives null for an unknown key, and
                // the catch also gives null, so a miss and a failure look the same.
                var uid = id.ToString();
                return Realm.GetInstance(config).Find<TargetAnecdoteData>(uid);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting target data");
                return null;
            }
        }

        public QuadeVio.Catalyst.Domain.RawData.TargetAnecdoteData Get(Guid id)
        {
            // Not wrapped in try/catch, so query errors reach the caller; when no row matches,
            // FirstOrDefault returns the default value.
            return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.TargetAnecdoteData>("select * from TargetAnecdoteData where TargetDataId = ?", false, new object[] { id }).FirstOrDefault();
        }


        public void Update(TargetAnecdoteDataModel data)
        {
            try
            {
                var sql = "UPDATE TargetAnecdoteData set Text = ?, TimeStampUtc = ?, TimeStampOffset = ? WHERE TargetDataId = ?";
                // Arguments bind to the ? placeholders by position, so the id goes last to match
                // the WHERE clause; an id with no row updates nothing.
                AppSingleton.Repository.BatchQuery(sql, data.Text, data.TimeStampUtc, data.TimeStampOffset, data.TargetDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update target data");
            }
        }



        public void Create(TargetAnecdoteDataModel data)
        {
            try
            {
                var sql = "INSERT INTO TargetAnecdoteData(TargetDataId, TargetId, TherapistId, TimeStampUtc, TimeStampOffset," +
                    "SessionKind, Text, LocationId)VALUES(?, ?, ?, ?, ?, ?, ?, ?)";
                // Eight values fill eight placeholders in column order; reordering either list
                // puts values in the wrong columns without any error.
                AppSingleton.Repository.BatchQuery(sql, data.TargetDataId, data.TargetId,
                data.TherapistId, data.TimeStampUtc, data.TimeStampOffset, data.SessionKind, data.Text, data.LocationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create target data");
            }
        }

        public void Save(TargetAnecdoteData data)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    //let's set our database and prepare for the write;
                    db.Write(() =>
                    {
                        // Passing true makes Add overwrite an object with the same primary key
                        // instead of failing on a duplicate.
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

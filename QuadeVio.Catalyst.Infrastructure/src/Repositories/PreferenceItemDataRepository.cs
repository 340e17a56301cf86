/*
 * Reads and writes preference item data in two stores: RealmDomain.RawData.PreferenceItemData in
 * Realm, and Domain.RawData.PreferenceItemData rows in the PreferenceItemData table through
 * AppSingleton.Repository. Create and Update take a PreferenceItemDataModel and copy its fields
 * into SQL parameters. Get has no exception handler, while the other methods log failures and
 * return null or nothing.
 */
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Models.Read.Data;
using QuadeVio.Catalyst.Infrastructure;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;
using QuadeVio.Catalyst.RealmDomain.RawData;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class PreferenceItemDataRepository
    {
        RealmConfiguration config;

        public PreferenceItemDataRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public QuadeVio.Catalyst.RealmDomain.RawData.PreferenceItemData GetById(System.Guid id)
        {
            try
            {
                var dataIdStr = id.ToString();
                // Left undisposed so the returned object stays readable; null when nothing has
                // this id.
                return Realm.GetInstance((config))
                            .Find<QuadeVio.Catalyst.RealmDomain.RawData.PreferenceItemData>(dataIdStr);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting data");
            }
            return null;
        }
        public QuadeVio.Catalyst.Domain.RawData.PreferenceItemData Get(System.Guid id)
        {
            // FirstOrDefault returns the first matching row, or the type's default when no row has
            // this PreferenceItemDataId.
            return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.RawData.PreferenceItemData>(
                "select * from PreferenceItemData where PreferenceItemDataId = ?", false, id).FirstOrDefault();
        }

        public void Update(PreferenceItemDataModel data)
        {
            try
            {
                string sql = "UPDATE PreferenceItemData set SessionIndex = ?, ItemName = ?, " +
                    "Measurement = ?, Value = ?, Duration = ?, IsComplete = ?,TimeStampUtc = ?, TimeStampOffset = ? " +
                    "WHERE PreferenceItemDataId = ?";
                // Placeholders bind by position with PreferenceItemDataId last for the WHERE
                // clause; PreferenceItemId, PreferenceId and SessionId are not changed and keep
                // the values set by Create.
                AppSingleton.Repository.BatchQuery(sql, data.SessionIndex, data.ItemName, data.Measurement, data.Value, 
                    data.Duration, data.IsComplete, data.TimeStampUtc, data.TimeStampOffset, data.PreferenceItemDataId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update data");
            }
        }

        public void Create(PreferenceItemDataModel data)
        {
            try
            {
                string sql = "INSERT INTO PreferenceItemData(PreferenceItemDataId, PreferenceItemId, PreferenceId, SessionId, SessionIndex, ItemName," +
                "Measurement, Value, Duration, IsComplete, TimeStampUtc, TimeStampOffset)" +
                "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                // Twelve values in the same order as the twelve listed columns; moving one would
                // shift every later value into the wrong column.
                AppSingleton.Repository.BatchQuery(sql, data.PreferenceItemDataId, data.PreferenceItemId, data.PreferenceId, 
                    data.SessionId, data.SessionIndex, data.ItemName, data.Measurement, data.Value, data.Duration, data.IsComplete, 
                    data.TimeStampUtc, data.TimeStampOffset);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating data");
            }
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.RawData.PreferenceItemData data)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Replaces stored data that has the same primary key instead of throwing.
                        realm.Add(data, update: true);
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

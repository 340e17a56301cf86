/*
 * Stores Location records in two places: SQL statements with ? placeholders go through
 * AppSingleton.Repository.BatchQuery for Domain.Location, and a Realm database opened with the
 * configuration taken from CatalystDB.Instance holds RealmDomain.Location. No method writes to
 * both stores, so a caller that needs both must call a SQL method and a Realm method itself. Every
 * method other than the constructor catches any exception, logs it through Serilog and returns
 * normally, giving null or 0 where a value is expected, so failures never reach the caller.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Domain.Assessments;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class LocationRepository
    {
        /// <summary>
        /// Read once in the constructor and used to open every Realm instance, so a later
        /// reassignment of CatalystDB.Instance.Config is not picked up by this repository.
        /// </summary>
        RealmConfiguration config;

        public LocationRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid locationId)
        {
            try
            {
                string sql = "delete from Location where Id = ?";
                AppSingleton.Repository.BatchQuery(sql, locationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting location");
            }
        }

        public void Update(QuadeVio.Catalyst.Domain.Location location)
        {
            try
            {
                // The arguments fill the ? placeholders strictly by position, so Id comes last to
                // match the WHERE clause; StudentCaseId is not updated and keeps the value written
                // by Create.
                string sql = "UPDATE Location set Name = ?, Definition = ?,IsDeleted = ?, Archived = ?  WHERE Id = ?";
                AppSingleton.Repository.BatchQuery(sql, location.Name, location.Definition, location.IsDeleted, location.Archived, 
                    location.Id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating location");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Location location)
        {
            try
            {
                string sql = "INSERT INTO Location(Id, StudentCaseId, Name, Definition, IsDeleted, Archived)" +
                "VALUES(?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql, location.Id, location.StudentCaseId, location.Name, location.Definition, 
                    location.IsDeleted, location.Archived); 
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating location");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.Location GetById(string id)
        {
            try
            {
                // The Realm instance is not disposed, because the returned object is live and
                // stays readable only while its Realm is open; Find gives null when no location
                // has this id.
                return Realms.Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.Location>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving location");
            }
            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Count is taken inside the using block, before the instance is disposed.
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Location>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting location count");
            }
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Location location)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(location);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing location");
            }
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Location location)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // update: true makes Add replace a stored object with the same primary key
                        // instead of throwing.
                        realm.Add(location, update: true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving location");
            }
        }
    }
}

/*
 * Saves, lists, finds and removes event log entries in a Realm database opened with
 * CatalystEventLog.Instance.Config. That configuration is separate from the one the other
 * repositories take from CatalystDB.
 */
using QuadeVio.Catalyst.Domain;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class EventLogRepository
    {
        private RealmConfiguration config;

        public EventLogRepository()
        {
            config = CatalystEventLog.Instance.Config;
        }

        public void Delete(EventLogR @event)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(@event);
                    });
                }
            }
            catch(Exception ex)
            {
				Log.Error(ex, "Error removing event log");
            }

        }

        public void Save(EventLogR @event)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Add with update set to true overwrites an entry with the same primary
                        // key instead of adding a second one.
                        realm.Add(@event, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving event log");
            }
        }

        public List<EventLogR> GetAll()
        {
            // There is no try block, so a failure to open reaches the caller. The instance stays
            // open so the returned live objects remain readable.
            var realm = Realm.GetInstance(config);
            return realm.All<EventLogR>().ToList();
        }

        public EventLogR Get(Guid realmId)
        {
            try
            {
                // The key must match the stored Guid.ToString() form. A missing entry and a logged
                // failure both give null.
                var id = realmId.ToString();
                var realm = Realm.GetInstance(config);
                return realm.Find<EventLogR>(id);
            }
            catch(Exception ex)
            {
				Log.Error(ex, "Error getting event log");
            }

            return null;
        }

        public int LogCount()
        {
            using (var realm = Realm.GetInstance(config))
            {
                // Loads every entry into a list before counting, and errors are not caught.
                return realm.All<EventLogR>().ToList().Count();
            }
        }
    }
}

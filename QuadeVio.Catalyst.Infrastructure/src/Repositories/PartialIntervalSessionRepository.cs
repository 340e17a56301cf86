/*
 * Stores, finds, counts and removes RealmDomain.PartialIntervalSession objects in the Realm
 * database opened with CatalystDB.Instance.Config. Each method catches any exception, logs it and
 * returns null, 0 or nothing instead.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class PartialIntervalSessionRepository
    {
        private RealmConfiguration config;

        public PartialIntervalSessionRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public QuadeVio.Catalyst.RealmDomain.PartialIntervalSession GetById(string id)
        {
            try
            {
                // Left undisposed so the returned session stays readable; null when no session has
                // this id.
                return Realm.GetInstance(config)
                                   .Find<QuadeVio.Catalyst.RealmDomain.PartialIntervalSession>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting partial interval session");
            }
            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Counted before the using block disposes the instance.
                    return realm.All<QuadeVio.Catalyst.RealmDomain.PartialIntervalSession>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Partial interval session log count failed");
            }
            return 0;
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.PartialIntervalSession partialIntervalSession)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // update: true replaces a stored session with the same primary key instead
                        // of failing.
                        realm.Add(partialIntervalSession, update: true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving partial interval session");
            }
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.PartialIntervalSession partialIntervalSession)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Remove runs inside Write because Realm changes need a write transaction.
                        realm.Remove(partialIntervalSession);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting partial interval session");
            }
        }
    }
}

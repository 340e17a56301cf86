/*
 * Keeps authentication history records in the event-log Realm, opened from
 * CatalystEventLog.Instance.Config rather than the main database. A record can be saved as an
 * upsert, have its last date refreshed by Id, or be fetched by organization. Errors are logged,
 * and the caller then gets no change or null.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog.Events;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class AuthenticationHistoryRepository
    {
        RealmConfiguration config;

        public AuthenticationHistoryRepository() {
            config = CatalystEventLog.Instance.Config;
        }

        public void Save(AuthenticationHistory history)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(history, true);
                    });
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error saving auth history");
            }
        }

        public void UpdateDate(Guid id)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // The Guid is converted to a string for the primary-key lookup. An unknown Id
                    // returns null and skips the write, so the call does nothing.
                    var history = realm.Find<AuthenticationHistory>(id.ToString());

                    if(history != null) {
                        realm.Write(() =>
                        {
                            // The change to the managed object must happen inside the Write
                            // transaction, which is why UpdateLastDate is called here.
                            history.UpdateLastDate();
                        });
                    }
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error updating authentication history date");
            }
        }

        public AuthenticationHistory GetOrganizationHistory(Guid organizationId)
        {
            try
            {
                var orgid = organizationId.ToString();
                // SingleOrDefault returns null when no record matches. With two or more records
                // for one organization it throws, the catch logs the error, and null is returned.
                // Zero matches and duplicate matches therefore both come back as null.
                return Realm.GetInstance(config).All<AuthenticationHistory>().SingleOrDefault(x => x.OrganizationId == orgid);
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error getting history");
            }

            return null;
        }
    }
}

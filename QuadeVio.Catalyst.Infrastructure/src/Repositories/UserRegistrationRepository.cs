/*
 * Writes and removes UserRegistration objects in the Realm database described by
 * CatalystDB.Instance.Config. Each call opens a short-lived Realm instance and makes its change
 * inside one write transaction.
 */
using Realms;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class UserRegistrationRepository
    {
        private RealmConfiguration config;

        public UserRegistrationRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Save(RealmDomain.UserRegistration userRegistration)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // update: true makes Add an upsert by primary key, so saving an object
                        // whose key already exists overwrites the stored one.
                        realm.Add(userRegistration, update: true);
                    });
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error saving user registration");
                // Save rethrows after logging, so callers see the failure. Delete below only logs,
                // so a failed delete goes unnoticed by its caller.
                throw;
            }
        }

        public void Delete(RealmDomain.UserRegistration userRegistration)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(userRegistration);
                    });
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error deleting user registration");
            }
        }
    }
}

/*
 * Keeps FormResponses objects in Realm only. It supports lookup by primary key, a count, removal
 * and insert-or-replace, and each call opens a Realm instance from the configuration read once in
 * the constructor. Every method catches and logs exceptions, returning null or 0 where a value is
 * expected.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class FormResponseRepository
    {
        private RealmConfiguration config;
        public FormResponseRepository()
        {
            config = CatalystDB.Instance.Config;
        }
        public FormResponses GetById(string formId)
        {
            try
            {
                // Find returns null when no object has this primary key. The instance stays open,
                // so the returned live object remains readable.
                var formResponse = Realm.GetInstance(config).Find<FormResponses>(formId);
                return formResponse;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving form response");
            }
            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // The count is taken before the using block disposes the instance.
                    return db.All<FormResponses>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting form response count");
            }
            // Also the result after any logged failure, so 0 is ambiguous.
            return 0;
        }

        public void Delete(FormResponses formResponse)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Removal inside a write transaction. Failures are only
                                        // logged.
                                        db.Remove(formResponse);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing form response");
            }
        }

        public void Save(FormResponses formResponse)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                     {
                         // update: true overwrites any stored response with the same primary key
                         // instead of throwing on the duplicate.
                         db.Add(formResponse, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving form response");
            }
        }
    }
}

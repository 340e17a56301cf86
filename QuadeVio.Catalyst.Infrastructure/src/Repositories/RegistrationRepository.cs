/*
 * Keeps a registration record per organization in two forms. One is a Realm object keyed by the
 * organization id as a string; the other is a SQL Registration row keyed by OrgainizationId and
 * written through AppSingleton.Repository. Update rewrites all of the SQL row's sync, run, version
 * and user fields, while UpdateSyncAttempt touches only the two sync fields. Save rethrows after
 * logging; the other writes swallow errors, and GetById lets SQL exceptions propagate.
 */
using System;
using System.Linq;
using SQLite;
using QuadeVio.Catalyst.Domain;
using Realms;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class RegistrationRepository
    {
        /// <summary>
        /// Realm configuration read from the database singleton once at construction.
        /// </summary>
        Realms.RealmConfiguration config;
        public RegistrationRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// The key is a string, so a caller holding a Guid must convert it the way UpdateSyncDate
        /// does or Find returns null. The instance stays open so the returned object can still be
        /// read.
        /// </summary>
        public RealmDomain.Registration GetRegistration(string organizationId)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<RealmDomain.Registration>(organizationId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error getting user registration");
            }

            return null;
        }

        /// <summary>
        /// Converts the Guid with ToString(), which gives 32 lowercase hex digits in hyphenated
        /// 8-4-4-4-12 groups, so a key stored in any other format is not found. An unknown
        /// organization is skipped with no log entry.
        /// </summary>
        public void UpdateSyncDate(Guid organizationId)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var registration = realm.Find<RealmDomain.Registration>(organizationId.ToString());
                    if (registration != null)
                    {
                        // The found object is managed by this realm, so changing it through
                        // UpdateSyncDate must happen inside this write transaction.
                        realm.Write(() =>
                        {
                            registration.UpdateSyncDate();
                        });

                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updating sync date");
            }
        }

        /// <summary>
        /// Upserts by primary key. Unlike the other writes in this class, it rethrows after
        /// logging, so a failed save reaches the caller.
        /// </summary>
        public void Save(RealmDomain.Registration registration)
        {
            try
            {

                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(registration, update: true);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error saving registration");
                throw;
            }
        }


        /// <summary>
        /// Returns the first matching row, or null when there is none.
        /// </summary>
        public QuadeVio.Catalyst.Domain.Registration GetById(Guid organizationId)
        {
            return AppSingleton.Repository.Session.Query<QuadeVio.Catalyst.Domain.Registration>("select * from Registration where OrgainizationId = ? ", false, organizationId).FirstOrDefault();
        }

        /// <summary>
        /// Writes only LastSyncDate and LastSyncAttempt and leaves the other columns unchanged.
        /// </summary>
        public void UpdateSyncAttempt(Registration registration)
        {
            try
            {
                var query = "UPDATE Registration set LastSyncDate = ?, LastSyncAttempt = ? WHERE OrgainizationId = ?";
                AppSingleton.Repository.BatchQuery(query, registration.LastSyncDate, registration.LastSyncAttempt, registration.OrgainizationId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updating sync attempt");
            }
        }

        /// <summary>
        /// Overwrites seven columns. OrgainizationId is bound last for the WHERE clause and is
        /// never changed itself.
        /// </summary>
        public void Update(Registration registration)
        {
            try
            {
                var query = "UPDATE Registration set  SiteId = ?, LastSyncDate = ?,LastRunDate = ?,  LatestVersion = ?,  LastSyncAttempt = ?,SyncIndividualStudents = ?, RegisteredToUser = ? WHERE OrgainizationId = ?";
                AppSingleton.Repository.BatchQuery(query, registration.SiteId, registration.LastSyncDate, registration.LastRunDate, registration.LatestVersion, registration.LastSyncAttempt, registration.SyncIndividualStudents, registration.RegisteredToUser, registration.OrgainizationId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updating registration");
            }
        }

        /// <summary>
        /// Inserts eight columns with the organization id first, in the same order as the
        /// arguments.
        /// </summary>
        public void Create(QuadeVio.Catalyst.Domain.Registration registration)
        {
            try
            {
                var query = "INSERT INTO Registration(OrgainizationId, SiteId, LastSyncDate, LastRunDate, LatestVersion, LastSyncAttempt, SyncIndividualStudents, RegisteredToUser)" +
                "VALUES(?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(query, registration.OrgainizationId, registration.SiteId, registration.LastSyncDate, registration.LastRunDate,
                    registration.LatestVersion, registration.LastSyncAttempt, registration.SyncIndividualStudents, registration.RegisteredToUser);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error creating registration");
            }
        }
    }


}

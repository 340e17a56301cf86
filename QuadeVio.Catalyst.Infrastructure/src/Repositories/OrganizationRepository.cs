/*
 * Handles Organization records in a Realm database and in the store behind
 * AppSingleton.Repository. Realm methods work on RealmDomain.Organization, while GetById, Update
 * and Create use Domain.Organization keyed by OrganizationId. Error handling differs by method:
 * Delete, RealmCount, Update and Create log and swallow exceptions, Save logs and rethrows, and
 * Get and GetById have no handler, so their failures reach the caller.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class OrganizationRepository
    {
        /// <summary>
        /// Captured once in the constructor and used to open every Realm instance in this class.
        /// </summary>
        RealmConfiguration config;

        public OrganizationRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Organization organization)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(organization);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing organization");
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<QuadeVio.Catalyst.RealmDomain.Organization>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Organization log count failed");
            }
            return 0;
        }

        public QuadeVio.Catalyst.RealmDomain.Organization Get(Guid organizationId)
        {
            // The Realm instance is left open so the returned object stays usable; the Guid is
            // looked up in its string form and Find gives null for an unknown id.
            return Realm.GetInstance(config)
                .Find<QuadeVio.Catalyst.RealmDomain.Organization>(organizationId.ToString());
        }

        public QuadeVio.Catalyst.Domain.Organization GetById(Guid organizationId)
        {
            // Looks the organization up by Guid through AppSingleton.Repository.Get rather than
            // through SQL text.
            return QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.AppSingleton.Repository.Get<QuadeVio.Catalyst.Domain.Organization>(organizationId);
        }

        public void Update(QuadeVio.Catalyst.Domain.Organization organization)
        {
            try
            {
                string sql = "UPDATE Organization set CustomDeviceLogo = ?, IsUsingTeachingSessions = ?,IsSyncingDocuments = ?,  " +
                 "SyncIndividualStudents = ?,  UsernamePrefix = ?,AccountStatus = ? " +
                 "WHERE OrganizationId = ?";
                // Values bind to the ? placeholders by position; OrganizationId is last to fill
                // the WHERE clause and is itself never changed.
                QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.AppSingleton.Repository.BatchQuery(sql, organization.CustomDeviceLogo, organization.IsUsingTeachingSessions, 
                    organization.IsSyncingDocuments, organization.SyncIndividualStudents, organization.UsernamePrefix, organization.AccountStatus, 
                    organization.OrganizationId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating organization");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Organization organization)
        {
            try
            {
                string sql = "INSERT INTO Organization(OrganizationId, CustomDeviceLogo, IsUsingTeachingSessions, IsSyncingDocuments, " +
                    "SyncIndividualStudents, UsernamePrefix, AccountStatus)" +
                    "VALUES(?, ?, ?, ?, ?, ?, ?)";
                // Seven values for seven columns, in the column order of the INSERT.
                QuadeVio.Catalyst.Infrastructure.V1.Bootstrap.AppSingleton.Repository.BatchQuery(sql, organization.OrganizationId, 
                    organization.CustomDeviceLogo, organization.IsUsingTeachingSessions, organization.IsSyncingDocuments, 
                    organization.SyncIndividualStudents, organization.UsernamePrefix, organization.AccountStatus); 
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving organization");
            }
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.Organization organization)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(organization, update: true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving organization");
                // Unlike the other methods here, a failed save is rethrown after logging so the
                // caller learns of it.
                throw;
            }
        }
    }
}

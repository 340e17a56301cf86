/*
 * Stores security policies that tie a student case, a portal user and an organization together.
 * They are kept as SQL rows through AppSingleton.Repository and as Realm objects through the
 * configuration taken at construction. Every method catches exceptions, logs them and returns
 * normally; on failure RealmCount returns 0 and GetById returns null. DeleteAll clears the whole
 * Realm type, while the SQL side deletes one row at a time by Id.
 */
using System;
using System.Linq;
using SQLite;
using QuadeVio.Catalyst.Domain;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class SecurityPolicyRepository
    {
        RealmConfiguration config;
        public SecurityPolicyRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Upserts by primary key inside one write transaction.
        /// </summary>
        public void Save(RealmDomain.SecurityPolicy policy)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(policy, update: true);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error saving security policy");
            }
        }

        /// <summary>
        /// Returns 0 after a logged failure as well as when the store is empty.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<RealmDomain.SecurityPolicy>().Count();
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "SecurityPolicy log count failed");
            }

            return 0;
        }

        /// <summary>
        /// Removes every SecurityPolicy object in one transaction, so a failure rolls back and none
        /// are removed. The SQL table is not touched.
        /// </summary>
        public void DeleteAll()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.RemoveAll<RealmDomain.SecurityPolicy>();
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error removing security policy");
            }
        }

        /// <summary>
        /// Removes one Realm object within a write transaction.
        /// </summary>
        public void Delete(RealmDomain.SecurityPolicy policy)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(policy);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error removing security policy");
            }
        }
        /// <summary>
        /// Deletes the SQL row with this Id outright, with no soft delete through IsDeleted.
        /// </summary>
        public void Delete(System.Guid id)
        {
            try
            {
                var query = "delete from SecurityPolicy where Id = ?";
                AppSingleton.Repository.BatchQuery(query, id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error deleting security policy");
            }

        }


        /// <summary>
        /// Id is not in the column list, so the value the row gets for it is decided by the table,
        /// not by policy.Id; Update and Delete later match on that Id.
        /// </summary>
        public void Create(SecurityPolicy policy)
        {
            try
            {
                var query = "INSERT INTO SecurityPolicy(StudentCaseId, PortalUserId, OrganizationId, IsDeleted, BatchKey)" +
                            "VALUES(?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(query, policy.StudentCaseId, policy.PortalUserId, policy.OrganizationId,
                    policy.IsDeleted, policy.BatchKey);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error creating security policy");
            }
        }


        /// <summary>
        /// Only IsDeleted and BatchKey change, so the student case, user and organization of a row
        /// stay fixed after insert.
        /// </summary>
        public void Update(SecurityPolicy policy)
        {
            try
            {
                var query = "UPDATE SecurityPolicy set IsDeleted = ?, BatchKey = ? WHERE Id = ?";
                AppSingleton.Repository.BatchQuery(query, policy.IsDeleted, policy.BatchKey, policy.Id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updatig security policy");
            }
        }

        /// <summary>
        /// Looks up by an int primary key and returns null on no match or after a logged failure.
        /// The instance is left open so the returned object stays readable.
        /// </summary>
        public RealmDomain.SecurityPolicy GetById(int id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<RealmDomain.SecurityPolicy>(id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error retrieving security policy");
            }

            return null;
        }
    }
}

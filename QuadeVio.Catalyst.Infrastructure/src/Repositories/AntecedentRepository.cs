/*
 * Works out the storage for antecedents across two separate stores. The create, update and
 * Guid-based delete methods send parameterised SQL through AppSingleton.Repository.BatchQuery
 * using the Domain Antecedent. The lookup, count, save and object-based delete methods work on
 * RealmDomain.Antecedent through the Realm configuration read once at construction. Every method
 * catches its own exceptions and logs them with Serilog, so callers never see a failure. They only
 * see the fallback result: null, 0, or no change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog.Events;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class AntecedentRepository
    {
        /// <summary>
        /// Realm configuration taken from CatalystDB.Instance at construction. Every Realm call in
        /// this class opens its instance from it, so all of them read and write the same Realm
        /// file.
        /// </summary>
        RealmConfiguration config;

        public AntecedentRepository() {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Removes the SQL row whose Id matches. If no row matches, nothing changes. A failure is
        /// logged and not rethrown, so the caller can't tell a failed delete from a successful one.
        /// </summary>
        public void Delete(Guid antecedentId)
        {
            try
            {
                var deleteQuery = "delete from Antecedent where Id = ?";

                AppSingleton.Repository.BatchQuery(deleteQuery, antecedentId);
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error deleting antecedent");
            }
        }

        public void Update(Antecedent antecedent)
        {
            try
            {
                // The placeholders are bound by position. The argument order below must stay Name,
                // Definition, IsDeleted, Archived, Id, or values land in the wrong columns.
                // StudentCaseId is not in the SET list, so an update never moves an antecedent to
                // another case.
                var updateQuery = @"UPDATE Antecedent set Name = ?, Definition = ?, IsDeleted = ?, Archived = ?  WHERE Id = ?";

                AppSingleton.Repository.BatchQuery(updateQuery, antecedent.Name,
                                                antecedent.Definition,
                                                antecedent.IsDeleted,
                                                antecedent.Archived,
                                                antecedent.Id);
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error updating antecedent");
            }
        }

        public void Create(Antecedent antecedent)
        {
            try
            {
                // Six columns and six placeholders, filled in the same order by the arguments that
                // follow. Adding a column means adding it here, adding a "?", and adding the
                // argument at the matching position.
                var createQuery = "INSERT INTO Antecedent(Id, StudentCaseId, Name, Definition, IsDeleted, Archived)" +
                                   "VALUES(?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(createQuery, antecedent.Id, 
                                                antecedent.StudentCaseId,
                                                antecedent.Name,
                                                antecedent.Definition,
                                                antecedent.IsDeleted,
                                                antecedent.Archived);
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error creating antecedent");
            }
        }

        public RealmDomain.Antecedent GetById(string id)
        {
            try
            {
                // Looks the object up by its Realm primary key. When no object has that key, null
                // is returned. Null is also what the caller gets after a logged exception.
                return Realm.GetInstance(config).Find<RealmDomain.Antecedent>(id);
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error retrieving antecedent");
            }

            return null;
        }

        public int RealmCount()
        {
            try
            {
                // The count is taken as an int before the using block disposes the instance. A
                // return of 0 can mean either an empty store or a logged failure.
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<RealmDomain.Antecedent>().Count();
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error getting antecedent count");
            }

            return 0;
        }

        public void Delete(RealmDomain.Antecedent antecedent)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Realm only allows Remove inside a write transaction. That is why the removal
                    // runs in this Write callback.
                    realm.Write(() =>
                    {
                        realm.Remove(antecedent);
                    });
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error removing antecedent");
            }
        }

        public void Save(RealmDomain.Antecedent antecedent)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Passing true makes Add an upsert. An object whose primary key already
                        // exists overwrites the stored one instead of throwing a duplicate-key
                        // error.
                        realm.Add(antecedent, true);
                    });
                }
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, "Error saving antecedent");
            }
        }
    }
}

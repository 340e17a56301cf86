/*
 * Reads and writes users through two stores: Realm, using RealmDomain.User and
 * CatalystDB.Instance.Config, and the store behind AppSingleton.Repository, using Domain.User and
 * positional SQL statements. The Realm write methods open an instance per call and change data
 * inside Realm.Write transactions. Most methods catch any exception, log it with Serilog and fall
 * back to null, an empty list, zero or no effect; Save rethrows and Get has no handler. The two
 * paths don't call each other, so a user written through one store is not written to the other by
 * this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Core;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class UserRepository : IUserRepository
    {
        private RealmConfiguration config;

        public UserRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public RealmDomain.User GetById(string userId)
        {
            try
            {
                // Opened without using. The returned User is a live object tied to this Realm
                // instance, and disposing the instance would leave that object unusable. Find
                // returns null when no primary key matches.
                return Realm.GetInstance(config).Find<RealmDomain.User>(userId);
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error retrieving user");
            }
            return null;
        }

        public RealmDomain.User GetUserByPinAndId(string pin, string id)
        {
            try
            {
                // SingleOrDefault returns null when no user matches both pin and id, and throws
                // when two or more match. That exception is caught below, logged, and the method
                // returns null in that case too.
                return Realm.GetInstance(config).All<RealmDomain.User>().SingleOrDefault(x => x.IPadPin == pin && x.PortalUserId == id);
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error retrieving user");
            }
            return null;
        }

        public List<RealmDomain.User> GetAll()
        {
            try
            {
                // Copies the live results into a List, so the list's length is fixed at call time
                // while its elements remain live Realm objects.
                return new List<RealmDomain.User>(Realm.GetInstance(config).All<RealmDomain.User>());
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error retrieving users");
            }
            return new List<RealmDomain.User>();
        }

        public void AddSecurityGroups(List<String> groups, Guid userId)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Looks up by userId.ToString(), the Guid's hyphenated lowercase form, so the
                    // stored primary key must be in exactly that form to be found.
                    var user = realm.Find<RealmDomain.User>(userId.ToString());
                    // An unknown user or an empty group list skips the write transaction entirely.
                    // A null list throws on Count and is caught by the handler below.
                    if (user != null && groups.Count > 0)
                    {
                        realm.Write(() =>
                        {
                            foreach (var g in groups)
                            {
                                user.SecurityGroups.Add(g);
                            }
                        });
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error adding user security groups");
            }
        }

        public void AddStudentToUserFavorite(Guid userId, string studentCaseId)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var user = realm.Find<RealmDomain.User>(userId.ToString());
                    if (user != null)
                    {
                        // The change happens inside Write because changing a managed Realm object
                        // outside a write transaction throws.
                        realm.Write(() =>
                        {
                            user.AddStudentToFavorite(studentCaseId);
                        });
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error adding student to User favorite");
            }
        }

        public void RemoveStudentFromUserFavorite(Guid userId, string studentCaseId)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var user = realm.Find<RealmDomain.User>(userId.ToString());
                    if (user != null)
                    {
                        realm.Write(() =>
                        {
                            user.RemoveStudentFromFavorite(studentCaseId);
                        });
                    }
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error adding student to User favorite");
            }
        }


        public void Save(RealmDomain.User user)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Upsert by primary key: an existing user with the same key is overwritten
                        // instead of causing a duplicate-key error.
                        realm.Add(user, update: true);
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error saving user");
                // Save is the only method here that logs and then rethrows, so a failed save
                // reaches the caller.
                throw;
            }
        }

        public void Delete(RealmDomain.User user)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(user);
                    });
                }
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so the caller cannot tell whether the user was
                // removed.
                Log.Error(e, "Error removing user");
            }
        }

        public int RealmCount()
        {
            try
            {
                // The count is read inside the using block and returned after the instance is
                // disposed. A failure also returns 0, so callers cannot tell a failure from an
                // empty store.
                int cnt;
                using (var realm = Realm.GetInstance(config))
                {
                    cnt = realm.All<RealmDomain.User>().Count();
                }
                return cnt;
            }
            catch (System.Exception e)
            {
                Log.Error(e, "User log count failed");
            }
            return 0;
        }

        /// <summary>
        /// Overload that deletes through AppSingleton.Repository rather than Realm. The Guid binds
        /// to the single placeholder that matches PortalUserId.
        /// </summary>
        public void Delete(Guid userId)
        {
            try
            {
                var delSql = "delete from User where PortalUserId = ?";
                AppSingleton.Repository.BatchQuery(delSql, userId);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error deleting user");
            }
        }

        public void Create(Domain.User user)
        {
            try
            {
                // Sixteen columns and sixteen placeholders. Values bind by position, so the
                // argument order below must match the column list exactly. OrgName is not part of
                // this insert, though Update sets it.
                string sql = "INSERT INTO User(PortalUserId, OrganizationId, Active, FirstName, LastName, IPadPin, CanViewAllStudents, IsCompassAdmin, CanViewAllForms, IsDeleted, FavoritesAsString, AssignedSecurityGroups, CanEditSoapNotes, LoginId, NotebookView, NotebookFilter)" +
                             "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql, user.PortalUserId, user.OrganizationId, user.Active, user.FirstName,
                    user.LastName, user.IPadPin, user.CanViewAllStudents, user.IsCompassAdmin, user.CanViewAllForms,
                    user.IsDeleted, user.FavoritesAsString, user.AssignedSecurityGroups, user.CanEditSoapNotes, user.LoginId,
                    user.NotebookView, user.NotebookFilter);
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error creating user");
            }
        }

        public void Update(Domain.User user)
        {
            try
            {
                // Fifteen SET columns come first and PortalUserId fills the WHERE placeholder, so
                // the user's id must be the last argument. A PortalUserId that matches no row
                // changes nothing.
                string sql = "UPDATE User set Active = ?, FirstName = ?,LastName = ?,  IPadPin = ?,  CanViewAllStudents = ?," +
                             "IsCompassAdmin = ?, CanViewAllForms = ?, IsDeleted = ?, FavoritesAsString = ?,  AssignedSecurityGroups = ?," +
                             " CanEditSoapNotes = ?, LoginId = ?,  NotebookView = ?,  NotebookFilter = ?, OrgName = ?  WHERE PortalUserId = ?";
                AppSingleton.Repository.BatchQuery(sql, user.Active, user.FirstName, user.LastName, user.IPadPin, user.CanViewAllStudents,
                     user.IsCompassAdmin, user.CanViewAllForms, user.IsDeleted, user.FavoritesAsString, user.AssignedSecurityGroups, user.CanEditSoapNotes,
                    user.LoginId,
                    user.NotebookView, user.NotebookFilter, user.OrgName, user.PortalUserId);
            }
            catch (System.Exception e)
            {
                Log.Error(e, "Error update user");
            }
        }

        public Domain.User Get(Guid id)
        {
            // Unlike the other methods that use AppSingleton.Repository, this one has no
            // try/catch, so errors from Get reach the caller.
            return AppSingleton.Repository.Get<Domain.User>(id);
        }
    }
}

/*
 * Persists session groups to two stores: a SQLite table reached through AppSingleton.Repository
 * and AppSingleton.Instance.Session, and a Realm database opened with the configuration captured
 * at construction. Create, Update and Delete(Guid) write Domain.SessionGroup rows with positional
 * SQL. GetById, Save, Delete(RealmDomain.SessionGroup), RealmCount and GetSessionGroupForStudent
 * work on RealmDomain.SessionGroup objects. No method here copies data between the two stores.
 * Most methods catch any exception, log it through Serilog and return nothing, null or 0, so a
 * caller cannot tell a failed write from a successful one. GetSqlSessionGroup and
 * GetSessionGroupForStudent have no such guard and let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Serilog;
using QuadeVio.Catalyst.Domain;
using System.Diagnostics.CodeAnalysis;
using QuadeVio.Catalyst.Domain.Interfaces;
using Realms;
using SQLite;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.RealmDomain;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    [ExcludeFromCodeCoverage]
    public class SessionGroupRepository
    {
        /// <summary>
        /// Realm configuration used by every Realm method of this instance; it holds the object
        /// CatalystDB.Instance.Config returned at construction and is not read again.
        /// </summary>
        private RealmConfiguration config;
        public SessionGroupRepository()
        {
            // CatalystDB.Instance must already be usable when this repository is constructed,
            // because the configuration is fetched here rather than on each call.
            this.config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Removes the SQLite row whose SessionGroupId matches. Only the table and column names are
        /// concatenated; the id travels as the single ? parameter. A Realm copy of the group is
        /// left in place, since that store is handled by Delete(RealmDomain.SessionGroup).
        /// </summary>
        public void Delete(Guid sessionGroupId)
        {
            try
            {
                var q = "delete from " + "SessionGroup" + " where " + "SessionGroupId" + " = ?";
                AppSingleton.Repository.BatchQuery(q, sessionGroupId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error deleting session group");
            }
        }

        public void Update(Domain.SessionGroup group)
        {
            try
            {
                // Rewrites every column Create sets except StudentCaseId, so a group's student
                // case cannot be changed through this method. The ? placeholders are positional:
                // the 18 SET values come first and the 19th is the WHERE key.
                string q = "UPDATE SessionGroup set "
                   + "SessionGroupId = ?, "
                   + "Name = ?, "
                   + "RunMonday = ?,"
                   + "RunTuesday = ?, "
                   + "RunWednesday = ?, "
                   + "RunThursday  = ?,  "
                   + "RunFriday = ?,  "
                   + "RunSaturday = ?,"
                   + "RunSunday = ?,  "
                   + "Automatic = ?, "
                   + "TargetSelectionMode = ?, "
                   + "CorrectionTrials = ?, "
                   + "MomentumProbes = ?,"
                   + "MomentumType = ?, "
                   + "LockSessionSettings = ?, "
                   + "MaintenanceLevelToPullFrom = ?, "
                   + "ExcludeTargetsFromMaintenaceLevel = ?, "
                   + "IsDeleted = ?  "
                   + "WHERE SessionGroupId = ?";


                // Arguments follow the placeholder order exactly. SessionGroupId appears twice,
                // first as a SET value and last for the WHERE clause. Adding a column means
                // inserting its value at the matching position, or every later column shifts.
                AppSingleton.Repository.BatchQuery(q, group.SessionGroupId, group.Name, group.RunMonday, group.RunTuesday, group.RunWednesday,
                                                         group.RunThursday, group.RunFriday, group.RunSaturday, group.RunSunday, group.Automatic, group.TargetSelectionMode,
                                                         group.CorrectionTrials, group.MomentumProbes, group.MomentumType, group.LockSessionSettings, group.MaintenanceLevelToPullFrom,
                                                         group.ExcludeTargetsFromMaintenaceLevel, group.IsDeleted, group.SessionGroupId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error updating session group");
            }
        }

        public void Create(Domain.SessionGroup group)
        {
            try
            {
                // Builds a 19-column insert; the column list and the VALUES list must stay the
                // same length and order, which the inline markers beside each ? help track.
                string q = "INSERT INTO "
                    + "SessionGroup"
                    + "("
                    + "SessionGroupId,  "
                    + "StudentCaseId, "
                    + "Name, "
                    + "RunMonday, "
                    + "RunTuesday, "
                    + "RunWednesday,  "
                    + "RunThursday,  "
                    + "RunFriday,  "
                    + "RunSaturday,  "
                    + "RunSunday,   "
                    + "Automatic,  "
                    + "TargetSelectionMode,  "
                    + "CorrectionTrials,  "
                    + "MomentumProbes, "
                    + "MomentumType,  "
                    + "LockSessionSettings, "
                    + "MaintenanceLevelToPullFrom, "
                    + "ExcludeTargetsFromMaintenaceLevel, "
                    + "IsDeleted)"

                    + "VALUES"
                    + "("
                    +    "?, " /*SessionGroupId*/
                          + "?, " /*StudentCaseId*/
                          + "?, " /*Name*/
                          + "?, " /*RunMonday*/
                          + "?, " /*RunTuesday*/
                          + "?, " /*RunWednesday*/
                          + "?, " /*RunThursday*/
                          + "?, " /*RunFriday*/
                          + "?, " /*RunSaturday*/
                          + "?, " /*RunSunday*/
                          + "?, " /*Automatic*/
                          + "?, " /*TargetSelectionMode*/
                          + "?, " /* CorrectionTrials*/
                          + "?, " /*MomentumProbes*/
                          + "?, " /*MomentumType*/
                          + "?, " /*LockSessionSettings*/
                          + "?, " /*MaintenanceLevelToPullFrom*/
                          + "?, " /*ExcludeTargetsFromMaintenaceLevel*/
                          + "? "/* IsDeleted*/
                     + ")"
                    ;


                // StudentCaseId is supplied only by this method, second in the list to match its
                // column position.
                AppSingleton.Repository.BatchQuery(q, group.SessionGroupId, group.StudentCaseId, group.Name, group.RunMonday, group.RunTuesday, group.RunWednesday,
                                                        group.RunThursday, group.RunFriday, group.RunSaturday, group.RunSunday, group.Automatic, group.TargetSelectionMode,
                                                        group.CorrectionTrials, group.MomentumProbes, group.MomentumType, group.LockSessionSettings, group.MaintenanceLevelToPullFrom,
                                                        group.ExcludeTargetsFromMaintenaceLevel, group.IsDeleted);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error creating session group");
            }
        }

        /// <summary>
        ///  Get a session group by Id existing in SQLite. Leverages Model.
        /// </summary>
        /// <param name="groupId">Id of the Session group</param>
        /// <returns>Model of requested SessionGroup</returns>
        public Domain.SessionGroup GetSqlSessionGroup(Guid groupId)
        {
            string query = "SELECT * FROM SessionGroup WHERE SessionGroupId = ?";
            // Returns the first matching row, or null when none exists, because FirstOrDefault
            // yields default on an empty result.
            return AppSingleton.Instance.Session.Query<Domain.SessionGroup>(query, false, groupId).FirstOrDefault();
        }

        public RealmDomain.SessionGroup GetById(string groupId)
        {
            try
            {
                var realm = Realms.Realm.GetInstance(config);
                // Find looks the object up by primary key and returns null when it is absent. Null
                // is also returned after a logged exception, so both cases look the same to the
                // caller.
                return realm.Find<RealmDomain.SessionGroup>(groupId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error retrieving session group");
            }

            return null;
            
        }

        /// <summary>
        /// Returns the Realm session groups of one student that are scheduled for today's weekday,
        /// where today comes from DateTime.Today in the device's local time zone. The student
        /// filter is applied first, then the switch adds the single Run flag for the day, and
        /// ToList materializes the result.
        /// </summary>
        public List<RealmDomain.SessionGroup> GetSessionGroupForStudent(string studentCaseId)
        {
            var realm = Realms.Realm.GetInstance(config);
            var sgQuery = realm.All<RealmDomain.SessionGroup>().Where(x => x.StudentCaseId == studentCaseId);
            // For example, on a Wednesday a group with RunWednesday true is returned, while one
            // with only RunMonday true is not.
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return sgQuery.Where(x => x.RunMonday).ToList();
                case DayOfWeek.Tuesday:
                    return sgQuery.Where(x => x.RunTuesday).ToList();
                case DayOfWeek.Wednesday:
                    return sgQuery.Where(x => x.RunWednesday).ToList();
                case DayOfWeek.Thursday:
                    return sgQuery.Where(x => x.RunThursday).ToList();
                case DayOfWeek.Friday:
                    return sgQuery.Where(x => x.RunFriday).ToList();
                case DayOfWeek.Saturday:
                    return sgQuery.Where(x => x.RunSaturday).ToList();
                case DayOfWeek.Sunday:
                    return sgQuery.Where(x => x.RunSunday).ToList();
                // DayOfWeek from a DateTime is always one of the seven named days, so this empty
                // list is only a fallback.
                default:
                    return new List<RealmDomain.SessionGroup>();
            }
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    // Counts every Realm session group without any student or deletion filter; an
                    // exception yields 0, the same value as an empty store.
                    return realm.All<RealmDomain.SessionGroup>().Count();
                }
            }
            catch(Exception e)
            {
                Log.Error(e,"Error getting session group count");
            }

            return 0;
        }

        public void Delete(RealmDomain.SessionGroup group)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    // Removes the object inside a Realm write transaction, which commits only if
                    // the lambda returns without throwing; any failure is logged and swallowed.
                    realm.Write(() =>
                    {
                        realm.Remove(group);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error removing session group");
            }
            
        }

        public void Save(RealmDomain.SessionGroup group)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // update: true makes this an upsert: an object whose primary key already
                        // exists is overwritten, otherwise a new one is added, so Save serves both
                        // create and edit.
                        realm.Add(group, update: true);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error saving session group");
            }
        }
    }
}

/*
 * Persists teaching sessions in two stores. The SQL TeachingSessions table, reached through
 * AppSingleton.Repository and keyed by TeachingSessionId, serves the Guid overload of Delete,
 * Update, Create and the open-session query. The Realm database from the shared CatalystDB
 * configuration holds RealmDomain.TeachingSessions objects for Save, RealmCount, the object
 * overload of Delete and GetById. Every method except GetOpenTeachingSessionsForStudent catches
 * and logs exceptions, then falls back to no effect, zero or null.
 */
using Realms;
using Serilog;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using System.Collections.Generic;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Domain;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class TeachingSessionsRepository
    {
        RealmConfiguration config;

        public TeachingSessionsRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid teachingSessionId)
        {
            try
            {
                // Removes the row outright; Update can instead set IsDeleted.
                var sql = "delete from TeachingSessions where TeachingSessionId = ?";

                AppSingleton.Repository.BatchQuery(sql, teachingSessionId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting teaching session");
            }
        }

        public void Update(TeachingSessions session)
        {
            try
            {
                // Only the start and end times and IsDeleted change; giving EndDateTimeUTC a value
                // is what drops a session from GetOpenTeachingSessionsForStudent.
                var sql = "UPDATE TeachingSessions set StartDateTimeUTC = ?, EndDateTimeUTC = ?,IsDeleted = ?  WHERE TeachingSessionId = ?";

                AppSingleton.Repository.BatchQuery(sql, session.StartDateTimeUTC, session.EndDateTimeUTC, session.IsDeleted, session.TeachingSessionId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating teaching session");
            }
        }

        public void Create(TeachingSessions session)
        {
            try
            {
                var sql = "INSERT INTO TeachingSessions(TeachingSessionId, StudentCaseId, PortalUserId,  StartDateTimeUTC,  EndDateTimeUTC,  IsDeleted)" +
                    $"VALUES(?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(sql, session.TeachingSessionId, session.StudentCaseId, session.PortalUserId, session.StartDateTimeUTC,
                    session.EndDateTimeUTC, session.IsDeleted);
            }
            catch(Exception ex)
            {
                Log.Error(ex, "Error creating teaching sessions");
            }
        }

        public void Save(RealmDomain.TeachingSessions teachingSession)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // True turns Add into an upsert on the primary key.
                        realm.Add(teachingSession, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving teaching session");
            }
        }

        /// <summary>
        /// Returns 0 both for an empty Realm and after a logged failure, so callers cannot tell the
        /// two apart.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var realmTeachingSessions = realm.All<RealmDomain.TeachingSessions>();

                    if (realmTeachingSessions != null)
                    {
                        return realmTeachingSessions.Count();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Teaching sessions log count failed");
            }

            return 0;
        }

        public void Delete(RealmDomain.TeachingSessions teachingSession)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Remove must run inside Write; any error it raises is logged and
                        // swallowed, so the caller cannot tell whether the object was removed.
                        realm.Remove(teachingSession);
                    });
                }
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error removing teaching session");
            }
        }

        public RealmDomain.TeachingSessions GetById(string id)
        {
            try
            {
                // The caller supplies the string key directly; Find returns null when no session
                // has it, as does a logged failure.
                return Realm.GetInstance(config).Find<RealmDomain.TeachingSessions>(id);
            }
            catch (System.Exception ex)
            {
                Log.Error(ex, "Error retrieving teaching sessions");
            }
            return null;
        }

        public IList<TeachingSessions> GetOpenTeachingSessionsForStudent(Guid userId, Guid studentCaseId)
        {
           // The SQL narrows to the user's non-deleted sessions for the case, and sessions without
           // EndDateTimeUTC are then picked in memory, so an empty list means no open session.
           return AppSingleton.Repository.Session.Query<TeachingSessions>("select * from TeachingSessions where PortalUserId = ? AND StudentCaseId = ? AND IsDeleted = 0", false, userId, studentCaseId).Where(x => !x.EndDateTimeUTC.HasValue).ToList();
        }
    }
}

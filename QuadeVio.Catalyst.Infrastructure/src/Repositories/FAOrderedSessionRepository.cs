/*
 * Keeps functional analysis ordered sessions along two paths. FuntionalAnalysisOrderedSession
 * rows, keyed by OrderedSessionId, go through SQL statements via AppSingleton.Repository.
 * FunctionalAnalysisOrderedSession objects go to a Realm database opened with the configuration
 * captured at construction. The two type names differ in spelling and come from different imported
 * namespaces, so each method's parameter type decides which store it touches. Every method logs
 * its own failure and returns null, zero or nothing.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.RealmDomain.Assessments;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class FAOrderedSessionRepository
    {
        /// <summary>
        /// Read once from CatalystDB.Instance, the same source the behaviour, condition and
        /// consequence repositories use.
        /// </summary>
        private RealmConfiguration config;

        public FAOrderedSessionRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid orderedSessionId)
        {
            try
            {
                // The table name is spelled FuntionalAnalysisOrderedSession, matching the Create
                // and Update statements in this class.
                string query = "delete from FuntionalAnalysisOrderedSession where OrderedSessionId = ?";
                AppSingleton.Repository.BatchQuery(query, orderedSessionId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting functional analysis ordered session");
            }
        }

        public void Update(FuntionalAnalysisOrderedSession session)
        {
            try
            {
                // SET lists DateLastUpdated before DateCompleted, and the arguments follow that
                // order, with OrderedSessionId last for the WHERE clause. StudentCaseId and
                // FunctionalAnalysisId are written only by Create.
                string query = "UPDATE FuntionalAnalysisOrderedSession set ConditionId = ?, Sequence = ?,Identifier = ?, Note = ?, DateLastUpdated = ?, DateCompleted = ?, IsDeleted = ?  WHERE  OrderedSessionId = ?";
                AppSingleton.Repository.BatchQuery(query,
                                                   session.ConditionId,
                                                   session.Sequence,
                                                   session.Identifier,
                                                   session.Note,
                                                   session.DateLastUpdated,
                                                   session.DateCompleted,
                                                   session.IsDeleted,
                                                   session.OrderedSessionId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating functional analysis ordered session");
            }
        }

        public void Create(FuntionalAnalysisOrderedSession session)
        {
            try
            {
                // Here DateCompleted comes before DateLastUpdated, the reverse of Update, and the
                // ten arguments follow this column list. Swapping the two would store each date in
                // the other's column.
                string sql = "INSERT INTO FuntionalAnalysisOrderedSession(OrderedSessionId, StudentCaseId, FunctionalAnalysisId,  ConditionId,Sequence, Identifier, Note,  DateCompleted,  DateLastUpdated, IsDeleted)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(sql,
                                                       session.OrderedSessionId,
                                                       session.StudentCaseId,
                                                       session.FunctionalAnalysisId,
                                                       session.ConditionId,
                                                       session.Sequence,
                                                       session.Identifier,
                                                       session.Note,
                                                       session.DateCompleted,
                                                       session.DateLastUpdated,
                                                       session.IsDeleted);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating functional analysis ordered session");
            }
        }

        public FunctionalAnalysisOrderedSession GetById(string id)
        {
            try
            {
                // The instance stays open so the returned live object remains readable. Find gives
                // null for an unknown key.
                var realm = Realm.GetInstance(config);
                return realm.Find<FunctionalAnalysisOrderedSession>(id);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving functional analysis ordered session");
            }

            return null;
        }

        /// <summary>
        /// Counts only the Realm objects, not the SQL rows, and a logged failure also gives 0.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<FunctionalAnalysisOrderedSession>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting  functional analysis ordered session count");
            }

            return 0;
        }

        public void Delete(FunctionalAnalysisOrderedSession orderedSession)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    // Remove changes the database, so it runs inside a write transaction that
                    // commits when the lambda returns.
                    realm.Write(() =>
                    {
                        realm.Remove(orderedSession);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing functional analysis ordered session");
            }
        }

        public void Save(FunctionalAnalysisOrderedSession orderedSession)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Add with update set to true inserts the session or replaces the stored
                        // one with the same primary key.
                        realm.Add(orderedSession, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving functional analysis ordered session");
            }
        }
    }
}

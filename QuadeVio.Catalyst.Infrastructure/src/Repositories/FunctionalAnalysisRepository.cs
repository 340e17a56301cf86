/*
 * Persists functional analysis records in both stores. Create, Update and Delete(Guid) issue
 * positional '?' statements through AppSingleton.Repository against the FunctionalAnalysis table.
 * GetById, RealmCount, Delete(object) and Save work on Realm objects opened from the configuration
 * captured at construction. Every method catches and logs exceptions, so a failure surfaces only
 * as a log entry, a null from GetById or a 0 from RealmCount.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain.Assessments;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class FunctionalAnalysisRepository
    {
        private RealmConfiguration config;
        public FunctionalAnalysisRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Update(QuadeVio.Catalyst.Domain.Assessments.FunctionalAnalysis fa)
        {
            try
            {
                // Nine SET columns, then FunctionalAnalysisId for the WHERE clause, for ten
                // arguments in all. StudentCaseId is not updated, so a record keeps the
                // StudentCaseId it was created with.
                string query = $"UPDATE FunctionalAnalysis set Name = ?, NumberOfSessions = ?,SessionDuration = ?, Status = ?, Behaviors = ?, Conditions = ?,  DateLastUpdated = ?,  Archived = ?, IsDeleted = ?  WHERE  FunctionalAnalysisId = ?";
                AppSingleton.Repository.BatchQuery(query, fa.Name, fa.NumberOfSessions, fa.SessionDuration, fa.Status, fa.Behaviors, fa.Conditions, fa.DateLastUpdated, fa.Archived, fa.IsDeleted, fa.FunctionalAnalysisId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error updating functional analysis");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.Assessments.FunctionalAnalysis fa)
        {
            try
            {
                // Eleven columns and eleven arguments in the same order. StudentCaseId is second
                // and is written only here.
                string query = $"INSERT INTO FunctionalAnalysis(FunctionalAnalysisId, StudentCaseId, Name, NumberOfSessions, SessionDuration, Status, Behaviors, Conditions,DateLastUpdated, Archived, IsDeleted)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(query, fa.FunctionalAnalysisId, fa.StudentCaseId, fa.Name, fa.NumberOfSessions, fa.SessionDuration, fa.Status, fa.Behaviors, fa.Conditions, fa.DateLastUpdated, fa.Archived, fa.IsDeleted);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error creating functional analysis");
            }
        }

        public void Delete(Guid functionalAnalysisId)
        {
            try
            {
                // Removes the row outright, unlike Update, which can only set IsDeleted or
                // Archived. Errors are logged, not rethrown.
                string query = $"delete from FunctionalAnalysis where FunctionalAnalysisId = ?";
                AppSingleton.Repository.BatchQuery(query, functionalAnalysisId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error deleting functional analysis");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis GetById(string id)
        {
            try
            {
                // Find by primary key returns null when nothing matches. The instance is not
                // disposed, so the live object stays readable.
                var functionalAnalysis = Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis>(id);
                return functionalAnalysis;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving functional analysis");
            }
            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Counts every Realm functional analysis object. The using block disposes the
                    // instance after counting.
                    return db.All<QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting  functional analysis count");
            }
            // Reached only after a logged failure, so 0 may hide an error.
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis functionalAnalysis)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Removal must run inside a write transaction. A failure
                                        // is only logged.
                                        db.Remove(functionalAnalysis);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing functional analysis");
            }
        }
        public void Save(QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis functionalAnalysis)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                     {
                         // update: true replaces a stored object with the same primary key instead
                         // of rejecting it as a duplicate.
                         db.Add(functionalAnalysis, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving functional analysis");
            }
        }
    }
}

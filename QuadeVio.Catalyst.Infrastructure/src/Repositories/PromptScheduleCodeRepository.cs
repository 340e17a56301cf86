/*
 * Stores prompt schedule codes, rows that place a prompt code at a position within a prompt
 * schedule for an organization. They go either as SQL through AppSingleton.Repository or as Realm
 * objects opened with the configuration captured in the constructor. The write methods and Get log
 * any exception and return normally; GetPromptScheduleCodes has no guard and lets exceptions
 * through. Realm writes use a short-lived instance that is disposed after one transaction.
 */
using System.Linq;
using System.Collections.Generic;
using SQLite;
using QuadeVio.Catalyst.Domain;
using Serilog;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class PromptScheduleCodeRepository
    {
        RealmConfiguration config;
        public PromptScheduleCodeRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Changes only Position and PromptCodeId, so the schedule and organization of an existing
        /// row stay as they were inserted. Id is bound last for the WHERE clause.
        /// </summary>
        public void Update(PromptScheduleCode code)
        {
            try
            {
                var query = "UPDATE PromptScheduleCode set Position = ?, PromptCodeId = ?"
                                + "WHERE Id = ?";
                AppSingleton.Repository.BatchQuery(query, code.Position, code.PromptCodeId, code.Id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updating prompt schedule code");
            }
        }

        /// <summary>
        /// Inserts a row with the caller's Id; the five arguments match the five placeholders by
        /// position.
        /// </summary>
        public void Create(PromptScheduleCode code)
        {
            try
            {
                var query = "INSERT INTO PromptScheduleCode(Id, PromptScheduleId,  OrganizationId, Position, PromptCodeId)"
                                    + "VALUES(?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(query, code.Id, code.PromptScheduleId, code.OrganizationId, code.Position, code.PromptCodeId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error creating prompt schedule code");
            }


        }

        /// <summary>
        /// Uses the same statement as Create, but each model's values are bound inside
        /// BatchQueryPromptScheduleCodes, so the column order here must match what that method
        /// supplies.
        /// </summary>
        public void InsertBatch(List<PromptScheduleCodeModel> promptScheduleCodeModels)
        {
            try
            {
                var query = "INSERT INTO PromptScheduleCode(Id, PromptScheduleId,  OrganizationId, Position, PromptCodeId)"
                                  + "VALUES(?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQueryPromptScheduleCodes(query, promptScheduleCodeModels);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error creating batch prompt schedule code");
            }

        }

        /// <summary>
        /// Returns all rows for the organization, across every schedule.
        /// </summary>
        public IList<PromptScheduleCode> GetPromptScheduleCodes(System.Guid organizationId)
        {
            return AppSingleton.Repository.Session.Query<PromptScheduleCode>("select * from PromptScheduleCode where OrganizationId = ?", false, organizationId);
        }

        /// <summary>
        /// Finds by a long primary key. Null means either no match or a logged error, and the
        /// instance stays open so the returned object remains readable.
        /// </summary>
        public RealmDomain.PromptScheduleCode Get(long id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<RealmDomain.PromptScheduleCode>(id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error getting prompt schedule code");
            }

            return null;
        }

        /// <summary>
        /// Upserts by primary key in a single write transaction; failures are only logged.
        /// </summary>
        public void Save(RealmDomain.PromptScheduleCode code)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(code, update: true);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error saving prompt schedule code");
            }
        }

        /// <summary>
        /// Deletes the given Realm object in a write transaction; an exception is logged, not
        /// rethrown.
        /// </summary>
        public void Delete(RealmDomain.PromptScheduleCode code)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(code);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error deleting prompt schedule code");
            }
        }

    }
}

/*
 * Reads and writes prompt codes in two stores: SQL rows sent through AppSingleton.Repository, and
 * Realm objects opened with the configuration the constructor captures from
 * CatalystDB.Instance.Config. The SQL writes and every Realm method catch exceptions, log them
 * through Serilog and return normally, so callers get no signal that anything failed. The two SQL
 * queries have no such guard, so their exceptions reach the caller. The Realm writes open a fresh
 * instance, run one write transaction and dispose it, while GetById keeps its instance open.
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
    public class PromptCodeRepository
    {
        /// <summary>
        /// Realm configuration taken once at construction and reused by every Realm call in this
        /// class.
        /// </summary>
        Realms.RealmConfiguration config;
        public PromptCodeRepository()
        {
            config = CatalystDB.Instance.Config;
        }


        /// <summary>
        /// Returns rows that match both the organization and the student case; the two arguments
        /// bind to the placeholders in that order.
        /// </summary>
        public IList<PromptCode> GetStudentPromptCodes(System.Guid organizationId, System.Guid studentCaseId)
        {
            return AppSingleton.Repository.Session.Query<PromptCode>("select * from PromptCode where OrganizationId = ? AND StudentCaseId = ?", false, organizationId, studentCaseId);

        }

        /// <summary>
        /// Returns every row for the organization, whatever its student case, and does not filter
        /// on IsDeleted.
        /// </summary>
        public IList<PromptCode> GetPromptCodes(System.Guid organizationId)
        {
            return AppSingleton.Repository.Session.Query<PromptCode>("select * from PromptCode where OrganizationId = ?", false, organizationId);
        }

        /// <summary>
        /// Removes the row outright rather than setting IsDeleted; any exception from the delete is
        /// logged and not rethrown.
        /// </summary>
        public void Delete(System.Guid promptCodeId)
        {
            try
            {
                var query = "delete from PromptCode where PromptCodeId = ?";
                AppSingleton.Repository.BatchQuery(query, promptCodeId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error deleting prompt code");
            }
        }

        /// <summary>
        /// The statement is handed to BatchQueryPromptCodes, which binds each model's values, so
        /// this column order must stay in step with the values that method supplies, because the
        /// placeholders are positional. On failure the error is only logged, and how many rows were
        /// written depends on that method.
        /// </summary>
        public void InsertBatch(List<PromptCodeModel> promptCodeModels)
        {
            try
            {
                var query = "INSERT INTO PromptCode(PromptCodeId, StudentCaseId, OrganizationId, SortOrder, Independent, IsDeleted, Label, Abbreviation, DTT, Toileting, TaskAnalysis, Baseline, Maintenance, Position)" +
                                    "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQueryPromptCodes(query, promptCodeModels);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Batch Insert Error");
            }

        }

        /// <summary>
        /// Inserts one row with the same fourteen columns as InsertBatch. Each argument matches a
        /// placeholder by position, so adding a column means changing the column list, the
        /// placeholder count and the arguments together. If the insert fails, for example on a key
        /// the table rejects, the error is logged and swallowed.
        /// </summary>
        public void Create(PromptCode promptCode)
        {
            try
            {
                var query = "INSERT INTO PromptCode(PromptCodeId, StudentCaseId, OrganizationId, SortOrder, Independent, IsDeleted, Label, Abbreviation, DTT, Toileting, TaskAnalysis, Baseline, Maintenance, Position)" +
                                    "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(query, promptCode.PromptCodeId, promptCode.StudentCaseId, promptCode.OrganizationId, promptCode.SortOrder, promptCode.Independent, promptCode.IsDeleted,
                    promptCode.Label, promptCode.Abbreviation, promptCode.DTT, promptCode.Toileting, promptCode.TaskAnalysis, promptCode.Baseline, promptCode.Maintenance, promptCode.Position);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error creating prompt codes");
            }

        }

        /// <summary>
        /// Overwrites every column except PromptCodeId. The thirteen SET values come first and the
        /// key is bound last for the WHERE clause, fourteen arguments in all. An id with no row
        /// updates nothing and does not insert one.
        /// </summary>
        public void Update(PromptCode promptCode)
        {
            try
            {
                var query = "UPDATE PromptCode set SortOrder  = ?, Independent = ?,"
                                + "IsDeleted = ?,  Label = ?,  Abbreviation = ?,DTT = ?, Toileting = ?, TaskAnalysis = ?, Baseline = ?,  "
                                + "Maintenance = ?, Position = ?, StudentCaseid = ?, Organizationid = ? "
                                + " WHERE PromptCodeId = ?";
                AppSingleton.Repository.BatchQuery(query, promptCode.SortOrder, promptCode.Independent, promptCode.IsDeleted, promptCode.Label,
                    promptCode.Abbreviation, promptCode.DTT, promptCode.Toileting, promptCode.TaskAnalysis, promptCode.Baseline,
                    promptCode.Maintenance, promptCode.Position, promptCode.StudentCaseId, promptCode.OrganizationId, promptCode.PromptCodeId);

            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updating prompt codes");
            }
        }

        /// <summary>
        /// With update set to true, Add replaces the stored object whose primary key matches and
        /// inserts it otherwise. This happens inside one write transaction that commits when the
        /// lambda returns.
        /// </summary>
        public void Save(RealmDomain.PromptCode promptCode)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(promptCode, update: true);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error saving prompt code");
            }
        }

        /// <summary>
        /// A failure returns 0, which looks the same as a store holding no prompt codes.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<RealmDomain.PromptCode>().Count();
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "PromptCode log count failed");
            }

            return 0;
        }

        /// <summary>
        /// Removal runs inside a write transaction; any exception Realm raises for this object is
        /// logged and swallowed.
        /// </summary>
        public void Delete(RealmDomain.PromptCode promptCode)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(promptCode);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error removing prompt code");
            }
        }

        /// <summary>
        /// Finds by primary key and returns null both when nothing matches and when the lookup
        /// throws. The Realm instance is not disposed, because a managed object from a disposed
        /// instance can no longer be read.
        /// </summary>
        public RealmDomain.PromptCode GetById(string id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<RealmDomain.PromptCode>(id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error retrieving prompt code");
            }

            return null;
        }
    }
}

/*
 * Keeps steps in two stores: a SQLite Step table written through
 * AppSingleton.Repository.BatchQuery, and a Realm database opened with the configuration captured
 * at construction. Create, Update and Delete(Guid) build positional SQL from Domain.Step, while
 * Get, Save, RealmCount and Delete(RealmDomain.Step) work on RealmDomain.Step objects. Every
 * method catches any exception and logs it through Serilog, returning null or 0 where a value is
 * expected, so callers see no failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;
using System.Linq;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Realms;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    [ExcludeFromCodeCoverage]
    public class StepRepository
    {
        private RealmConfiguration config;
        public StepRepository() {
            // CatalystDB.Instance must be ready here; its Config is read once and reused by every
            // Realm call.
            this.config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid stepId)
        {
            try
            {
                // Deletes the SQLite row only; its Realm counterpart needs
                // Delete(RealmDomain.Step).
                var q = "delete from " + "Step" + " where " + "StepId" + " = ?";
                AppSingleton.Repository.BatchQuery(q, stepId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error deleting step");
            }
        }

        public void Update(Domain.Step step)
        {
            try
            {
                // TargetId is not in the SET list, so Update never moves a step to another target.
                // StepId is bound sixth, for the WHERE clause.
                string q = "UPDATE Step set "
       + "DisplayOrder = ?, "// 1
       + "Name = ?,"//2
       + "SD = ?, "//3
       + "Enabled = ?,  "//4
       + "IsDeleted = ?  "//5
       + "WHERE StepId = ?";

                AppSingleton.Repository.BatchQuery(q, step.DisplayOrder, step.Name, step.SD, step.Enabled,
                    step.IsDeleted, step.StepId);
            }
            catch(Exception e)
            {
                Log.Error(e, "Error update step");
            }
        }

        public void Create(Domain.Step step)
        {
            try
            {
                // Seven columns and seven placeholders, bound by position; TargetId is set only
                // here, second in order.
                string q = "INSERT INTO "
                  + "Step"
                  + "("
                  + "StepId, "
                  + "TargetId, "
                  + "DisplayOrder, "
                  + "Name, "
                  + "SD, "
                  + "Enabled, "
                  + "IsDeleted"
                   + ")"

                  + "VALUES"
                  + "("
                  + "?, "
                  + "?, "
                  + "?, "
                  + "?, "
                  + "?, "
                  + "?, "
                  + "?"
              + ")"
                  ;


                AppSingleton.Repository.BatchQuery(q, step.StepId, step.TargetId, step.DisplayOrder, step.Name
                                                        , step.SD, step.Enabled, step.IsDeleted
                                                        );
            }
            catch(Exception e)
            {
                Log.Error(e, "Error create step");
            }
        }

        public RealmDomain.Step Get(Guid stepId)
        {
            try
            {
                var realm = Realms.Realm.GetInstance(config);
                // The Guid is formatted as lowercase hyphenated text to match the Realm string
                // primary key. Null comes back when the step is missing or the lookup fails.
                return realm.Find<RealmDomain.Step>(stepId.ToString());
            }
            catch(Exception e)
            {
                Log.Error(e, "Error getting step");
            }

            return null;
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    // Counts every Realm step; a failure also returns 0.
                    return realm.All<RealmDomain.Step>().Count();
                }
            }
            catch (Exception e)
            {
                Log.Error(e,"Step log count failed");
            }

            return 0;
        }

        public void Save(RealmDomain.Step step)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Upsert by primary key, so Save both adds new steps and replaces existing
                        // ones.
                        realm.Add(step, update: true);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e,"Error saving step");
            }
        }

        public void Delete(RealmDomain.Step step)
        {
            try
            {
                using (var realm = Realms.Realm.GetInstance(config))
                {
                    // The removal runs in a write transaction that commits only if the lambda
                    // completes; any exception is logged below.
                    realm.Write(() =>
                    {
                        realm.Remove(step);
                    });
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error deleting step");
            }
        }
    }
}

/*
 * Persists interval schedules in both stores. Create, Update and Delete(Guid) send positional '?'
 * statements to AppSingleton.Repository for the IntervalSchedule table. GetById, RealmCount,
 * Delete(object) and Save use Realm objects opened with the configuration read in the constructor.
 * Every method catches and logs exceptions, so a failure surfaces only as a null, a 0 or a log
 * entry.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class IntervalScheduleRepository
    {
        private RealmConfiguration config;
        public IntervalScheduleRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void Delete(Guid intervalScheduleId)
        {
            try
            {
                // Removes the row by IntervalScheduleId. Errors are logged and swallowed.
                string query = $"delete from IntervalSchedule where IntervalScheduleId = ?";
                AppSingleton.Repository.BatchQuery(query, intervalScheduleId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error delete interval schedule");
            }
        }
        public void Update(QuadeVio.Catalyst.Domain.IntervalSchedule schedule)
        {
            try
            {
                // Eight SET columns, then IntervalScheduleId, for nine arguments. StudentCaseId,
                // OrganizationId and SiteId are absent, so they keep the values written by Create.
                string query = $"UPDATE IntervalSchedule set Name = ?, IntervalInSeconds = ?, DateLastUpdated = ?, StopAfter = ?,RecordDurationInSeconds = ?, AutoStart = ?, PlaySound = ?, IsDeleted = ?  WHERE IntervalScheduleId = ?";
                AppSingleton.Repository.BatchQuery(query, schedule.Name, schedule.IntervalInSeconds, schedule.DateLastUpdated, schedule.StopAfter, schedule.RecordDurationInSeconds, schedule.AutoStart, schedule.PlaySound, schedule.IsDeleted, schedule.IntervalScheduleId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error update interval schedule");
            }
        }

        public void Create(QuadeVio.Catalyst.Domain.IntervalSchedule schedule)
        {
            try
            {
                // Column order differs from Update: here StopAfter is fourth and IntervalInSeconds
                // fifth. The arguments follow this list, so the fourth argument is
                // schedule.StopAfter, and twelve placeholders match twelve arguments.
                string query = $"INSERT INTO  IntervalSchedule(IntervalScheduleId, StudentCaseId, Name,  StopAfter, IntervalInSeconds, RecordDurationInSeconds,DateLastUpdated,  AutoStart, PlaySound,  OrganizationId, IsDeleted, SiteId)VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                AppSingleton.Repository.BatchQuery(query, schedule.IntervalScheduleId, schedule.StudentCaseId, schedule.Name, schedule.StopAfter, schedule.IntervalInSeconds, schedule.RecordDurationInSeconds, schedule.DateLastUpdated, schedule.AutoStart, schedule.PlaySound, schedule.OrganizationId, schedule.IsDeleted, schedule.SiteId);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error create interval schedule");
            }
        }

        public QuadeVio.Catalyst.RealmDomain.IntervalSchedule GetById(string id)
        {
            try
            {
                // Null when no schedule has this primary key. The undisposed instance keeps the
                // returned live object attached.
                var intervalSchedule = Realm.GetInstance(config).Find<QuadeVio.Catalyst.RealmDomain.IntervalSchedule>(id);
                return intervalSchedule;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving interval schedule");
            }
            return null;
        }
        public int RealmCount()
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    // Counts every Realm schedule before the instance is disposed.
                    return db.All<QuadeVio.Catalyst.RealmDomain.IntervalSchedule>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting interval schedule count");
            }
            // Also returned after a logged failure, so 0 does not prove the collection is empty.
            return 0;
        }

        public void Delete(QuadeVio.Catalyst.RealmDomain.IntervalSchedule intervalSchedule)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                                    {
                                        // Removal inside a write transaction. Exceptions are
                                        // logged only.
                                        db.Remove(intervalSchedule);
                                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing interval schedule");
            }
        }

        public void Save(QuadeVio.Catalyst.RealmDomain.IntervalSchedule intervalSchedule)
        {
            try
            {
                using (var db = Realm.GetInstance(config))
                {
                    db.Write(() =>
                     {
                         // Inserts the schedule, or overwrites the stored one with the same
                         // primary key, in one write transaction.
                         db.Add(intervalSchedule, update: true);
                     });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving interval schedule");
            }
        }
    }
}

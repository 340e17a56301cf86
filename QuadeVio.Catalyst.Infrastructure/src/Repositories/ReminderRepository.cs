/*
 * Persists reminders for a student case to a SQL Reminder table through AppSingleton.Repository,
 * and to Realm through the configuration captured when the repository is constructed. The SQL
 * writes and every Realm call catch and log exceptions, so callers never see them. GetReminders
 * delegates to the shared repository without a guard. Realm writes open an instance, run a single
 * write transaction and dispose it.
 */
using System.Linq;
using System.Collections.Generic;
using SQLite;
using QuadeVio.Catalyst.Domain;
using Serilog;
using System;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using Realms;
using QuadeVio.Catalyst.Infrastructure.Databases;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class ReminderRepository
    {
        RealmConfiguration config;
        public ReminderRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        /// <summary>
        /// Removes the row itself instead of setting IsDeleted.
        /// </summary>
        public void Delete(System.Guid reminderId)
        {
            try
            {
                var query = "delete from Reminder where ReminderId = ?";
                AppSingleton.Repository.BatchQuery(query, reminderId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error deleting reminder");
            }

        }

        /// <summary>
        /// Delegates to the shared repository's own reminder query; there is no error handling
        /// here, so its exceptions reach the caller.
        /// </summary>
        public IList<Reminder> GetReminders(System.Guid studentCaseId)
        {
            var reminders = AppSingleton.Repository.GetReminders(studentCaseId);
            return reminders;
        }

        /// <summary>
        /// Nine columns, bound by position in the order they are listed.
        /// </summary>
        public void Create(Reminder reminder)
        {
            try
            {
                var query = "INSERT INTO Reminder(ReminderId, StudentCaseId, Title, Message, FromTime, ToTime, Interval, DateLastUpdated, IsDeleted)" +
                "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)";

                AppSingleton.Repository.BatchQuery(query, reminder.ReminderId, reminder.StudentCaseId, reminder.Title, reminder.Message, reminder.FromTime,
                    reminder.ToTime, reminder.Interval, reminder.DateLastUpdated, reminder.IsDeleted);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error creating reminder");
            }

        }


        /// <summary>
        /// Sets everything except ReminderId and StudentCaseId, so an update cannot move a reminder
        /// to another student case. ReminderId is bound last for the WHERE clause.
        /// </summary>
        public void Update(Reminder reminder)
        {
            try
            {
                var query = "UPDATE Reminder set Title = ?, Message = ?, FromTime = ?, ToTime = ?, Interval = ?,DateLastUpdated = ?, IsDeleted = ?"
                                + " WHERE ReminderId = ?";
                AppSingleton.Repository.BatchQuery(query, reminder.Title, reminder.Message, reminder.FromTime, reminder.ToTime, reminder.Interval, reminder.DateLastUpdated,
                    reminder.IsDeleted, reminder.ReminderId);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error updating reminder");
            }
        }

        /// <summary>
        /// Returns null when no object has this key or when the lookup fails. The instance is kept
        /// open so the returned managed object stays readable.
        /// </summary>
        public RealmDomain.Reminder GetById(string id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                return realm.Find<RealmDomain.Reminder>(id);
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error getting reminder");
            }

            return null;
        }

        /// <summary>
        /// A count of 0 can mean either an empty store or a logged failure.
        /// </summary>
        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<RealmDomain.Reminder>().Count();
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Reminder log count failed");
            }

            return 0;
        }

        /// <summary>
        /// Upserts by primary key in one write transaction; errors are logged only.
        /// </summary>
        public void Save(RealmDomain.Reminder reminder)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Add(reminder, update: true);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error saving reminder");
            }
        }

        /// <summary>
        /// Removes the Realm object inside a write transaction; errors are logged, not rethrown.
        /// </summary>
        public void Delete(RealmDomain.Reminder reminder)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(reminder);
                    });
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc, "Error deleting reminder");
            }
        }
    }
}

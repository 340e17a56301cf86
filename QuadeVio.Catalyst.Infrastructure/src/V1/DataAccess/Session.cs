/*
 * Unit-of-work style data access over two SQLite connections: one to the main local database and
 * one to the event and video log database. Entities read through Load, Get, GetAll, GetAllByFK or
 * Query (when asked) are marked non-transient and kept in a pending list, and so are those passed
 * to Save; Delete queues entities in a separate list. Nothing pending is written until Flush runs,
 * either directly, from Commit before the transaction ends, or from Dispose before the connections
 * close. Insert, DeleteObject, the ExecuteNonQuery variants and the log methods bypass the queues
 * and write to the database at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Extensions;
using Newtonsoft.Json;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.V1.DataAccess
{
    /// <summary>
    /// Holds display strings for trial data. The constructor starts both strings as empty rather
    /// than null, and TrialCount starts at zero.
    /// </summary>
    public class TargetDataSummary
    {
        public string Trials { get; set; }
        public string Percentage { get; set; }
        public int TrialCount { get; set; }
        public TargetDataSummary()
        {
            Trials = "";
            Percentage = "";
        }
    }

    public class Session : ISession, IDisposable
    {
        ThreadSafeSQLiteConnection db;
        ThreadSafeSQLiteConnection eventLogDb;
        /// <summary>
        /// Entities waiting for the next Flush. Every access in this class locks on the list
        /// itself. The same entity can appear more than once, and it is then written once per
        /// entry.
        /// </summary>
        public readonly List<IEntity> attachedEntities = new List<IEntity>();
        /// <summary>
        /// Entities queued by Delete; Flush empties the list under its own lock.
        /// </summary>
        readonly List<IEntity> entitiesToDelete = new List<IEntity>();

        public Session()
        {
            Initialize();
        }

        private void Initialize()
        {
            db = new ThreadSafeSQLiteConnection(Paths.LocalDatabase);
            eventLogDb = new ThreadSafeSQLiteConnection(Paths.EventLogDatabase);
        }

        /// <summary>
        /// Unlike Get, any exception from the connection, such as no row having that key,
        /// propagates to the caller.
        /// </summary>
        public T Load<T>(object id)
            where T : class, IEntity, new()
        {
            var entity = db.Get<T>(id);
            // Clears the isTransient field declared on Entity<T> by reflection, marking the row as
            // loaded from storage. Attaching the entity means the next Flush writes its current
            // state back.
            this.SetPrivateField<Entity<T>>(entity, "isTransient", false);
            lock (attachedEntities)
            {
                attachedEntities.Add(entity);
            }
            return entity;
        }

        /// <summary>
        /// Returns null instead of throwing. Every exception from the lookup is swallowed, so a
        /// missing row and a database error look the same to the caller.
        /// </summary>
        public T Get<T>(object id)
            where T : class, IEntity, new()
        {
            try
            {
                var result = db.Get<T>(id);
                this.SetPrivateField<Entity<T>>(result, "isTransient", false);
                lock (attachedEntities)
                {
                    attachedEntities.Add(result);
                }
                return result;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Items are attached only when attachEntitiesToSession is true. Otherwise they are
        /// returned detached, and edits to them are not written by Flush unless they are passed to
        /// Save.
        /// </summary>
        public IList<T> Query<T>(string query, bool attachEntitiesToSession, params object[] args)
           where T : class, IEntity, new()
        {
            var items = db.Query<T>(query, args);
            if (attachEntitiesToSession)
            {
                foreach (var item in items)
                {
                    this.SetPrivateField<Entity<T>>(item, "isTransient", false);
                    lock (attachedEntities)
                    {
                        attachedEntities.Add(item);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Writes immediately, outside the pending list. True means at least one row was inserted;
        /// a failed insert throws from the connection rather than returning false.
        /// </summary>
        public bool Insert(object obj)
        {
            return db.Insert(obj) != 0;
        }

        public int GetTableCount<T>() where T : class, IEntity, new()
        {
            return db.GetTableCount<T>();
        }

        /// <summary>
        /// Deletes immediately, unlike Delete, which only queues the entity for the next Flush.
        /// </summary>
        public bool DeleteObject(object obj)
        {
            return db.Delete(obj) != 0;
        }

        public List<T> GetAllFromTable<T>() where T : class, IEntity, new() => db.List<T>().ToList();

        public void ExecuteNonQuery(string sql) => db.ExecuteNonQuery(sql);

        public void ExecuteNonQuery(string sql, params object[] items) => db.ExecuteNonQuery(sql, items);

        /// <summary>
        /// Forwards to the connection, which runs sql once for each index of promptCodeId, using
        /// the items at that index in every list as parameters.
        /// </summary>
        public void ExecuteNonQueryPromptCodes(string sql, List<Guid> promptCodeId, List<Guid?> studentCaseId, List<Guid> organizationId, List<int> sortOrder, List<bool> independent, List<bool> isDeleted, List<string> label, List<string> abbreviations, List<bool> dtt, List<bool> toileting, List<bool> taskAnalysis, List<bool> baseline, List<bool> maintenance, List<int?> position)
        {
            db.ExecuteNonQueryPromptCodes(sql, promptCodeId, studentCaseId, organizationId, sortOrder, independent, isDeleted, label, abbreviations, dtt, toileting, taskAnalysis, baseline, maintenance, position);
        }
        public void ExecuteNonQueryPromptScheduleCodes(string sql, List<long> id, List<long> promptScheduleIds, List<Guid> organizationId, List<int> position, List<Guid> promptCodeId)
        {
            db.ExecuteNonQueryPromptScheduleCodes(sql, id, promptScheduleIds, organizationId, position, promptCodeId);
        }

        public void ExecuteNonQueryFormEntries(string sql, List<Guid> formEntryIds, List<int> types, List<string> texts, List<Guid> formAnswerTypeIds, List<int> sortOrders, List<bool> isRequired, List<string> customEntryIdentifier, List<Guid> formIds, List<string> formAnswerNames, List<DateTime?> dateDeleted, List<DateTime> dateLastUpdated, List<bool> isDeleted, List<Guid> organizationIds)
        {
            db.ExecuteNonQueryFormEntries(sql, formEntryIds, types, texts, formAnswerTypeIds, sortOrders, isRequired, customEntryIdentifier, formIds, formAnswerNames, dateDeleted, dateLastUpdated, isDeleted, organizationIds);
        }

        public void ExecuteNonQueryFormEntryParameter(string sql, List<Guid> ids, List<Guid> formAnswerTypeIds, List<Guid> formEntryIds, List<Guid> formIds, List<DateTime> dateLastUpdated, List<bool> isDeleted, List<string> names, List<string> values)
        {
            db.ExecuteNonQueryFormEntryParameter(sql, ids, formAnswerTypeIds, formEntryIds, formIds, dateLastUpdated, isDeleted, names, values);
        }

        /// <summary>
        /// Only queues the entity; it reaches the database on the next Flush. Saving the same
        /// instance twice queues it twice.
        /// </summary>
        public void Save(IEntity entity)
        {
            lock (attachedEntities)
            {
                attachedEntities.Add(entity);
            }
        }

        public void Delete(IEntity entity)
        {
            lock (entitiesToDelete)
            {
                entitiesToDelete.Add(entity);
            }
        }

        /// <summary>
        /// The connection's transaction lock is held from here until Commit or RollBack, so one of
        /// those must follow on the same thread.
        /// </summary>
        public void BeginTransaction()
        {
            db.BeginTransaction();
        }

        /// <summary>
        /// Rolling back does not clear the pending lists, so entities queued before it are still
        /// written on the next Flush.
        /// </summary>
        public void RollBack()
        {
            db.Rollback();
        }

        public void Commit()
        {
            // Flush runs first so that the pending writes and deletes become part of the
            // transaction being committed.
            Flush();
            db.Commit();
        }

        /// <summary>
        /// Takes a snapshot of the attached Behavior entities. It then removes each one from the
        /// pending list and writes it at once, by update with a fallback to insert. Unlike Flush, a
        /// failed write is only logged, and the entity is not queued again.
        /// </summary>
        public void RemoveBehaviorsFromAttachedEntities()
        {
            List<Behavior> attachedBehaviors;
            lock (attachedEntities)
            {
                attachedBehaviors = attachedEntities.OfType<Behavior>().ToList();
            }
            foreach (var entity in attachedBehaviors)
            {
                lock (attachedEntities)
                {
                    attachedEntities.Remove(entity);
                }
                try
                {
                    int count = db.Update(entity);
                    if (count == 0)
                    {
                        count = db.Insert(entity);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to sync entity in Session.Flush\n: " + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                    Platform.Console.WriteLine("Failed to sync entity in Session.Flush\n" + JsonConvert.SerializeObject(entity, Formatting.Indented));
                }
            }
        }

        /// <summary>
        /// Same steps as RemoveBehaviorsFromAttachedEntities, but applied to Target entities.
        /// </summary>
        public void RemoveTargetsFromAttachedEntities()
        {
            List<Target> attachedTargets;
            lock (attachedEntities)
            {
                attachedTargets = attachedEntities.OfType<Target>().ToList();
            }
            foreach (var entity in attachedTargets)
            {
                lock (attachedEntities)
                {
                    attachedEntities.Remove(entity);
                }
                try
                {
                    int count = db.Update(entity);
                    if (count == 0)
                    {
                        count = db.Insert(entity);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to sync entity in Session.Flush\n: " + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                    Platform.Console.WriteLine("Failed to sync entity in Session.Flush\n" + JsonConvert.SerializeObject(entity, Formatting.Indented));
                }
            }
        }

        /// <summary>
        /// Both lists are copied and cleared under their locks. Save or Delete calls made while the
        /// writes run therefore land in the next batch, rather than changing the lists being looped
        /// over.
        /// </summary>
        public void Flush()
        {
            List<IEntity> entitiesToSync;
            lock (attachedEntities)
            {
                entitiesToSync = attachedEntities.ToList();
                attachedEntities.Clear();
            }
            List<IEntity> entitiesToRemove;
            lock (entitiesToDelete)
            {
                entitiesToRemove = entitiesToDelete.ToList();
                entitiesToDelete.Clear();
            }

            // Sync any edits or inserts to the database
            foreach (var entity in entitiesToSync)
            {
                try
                {
                    // Update returns the number of rows changed. Zero means no row has this
                    // primary key yet, so the entity is inserted instead; for example, a new
                    // entity passed to Save gets 0 from Update and then one row from Insert.
                    int count = db.Update(entity);
                    if (count == 0)
                    {
                        count = db.Insert(entity);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to sync entity in Session.Flush\n: " + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                    Platform.Console.WriteLine("Failed to sync entity in Session.Flush\n" + JsonConvert.SerializeObject(entity, Formatting.Indented));
                    // Kept pending, so the next Flush writes it again instead of losing the change.
                    Save(entity);
                }
            }

            // Delete any entities that were requested to delete to the database
            foreach (var entity in entitiesToRemove)
            {
                // Deletes run after all the writes, so an entity that was both saved and deleted
                // in the same batch ends up removed. A failed delete is logged and not queued
                // again.
                try
                {
                    db.Delete(entity);
                }
                catch (Exception ex)
                {
                    Log.Error("Failed to delete entity in Session.Flush\n: " + ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message));
                    Platform.Console.WriteLine("Failed to delete entity in Session.Flush\n" + JsonConvert.SerializeObject(entity, Formatting.Indented));
                }
            }
        }

        /// <summary>
        /// This and the video and event log methods below use the event log database, and ignore
        /// the pending lists and any transaction on the main database.
        /// </summary>
        public void AddToVideoLog(VideoTransmissionLog log) => eventLogDb.Insert(log);

        public void DeleteFromVideoTransmissionLog(string fileName)
        {
            // Query is used here only for its side effect; the DELETE returns no rows, and the
            // empty result is discarded.
            eventLogDb.Query<VideoTransmissionLog>("DELETE FROM VideoTransmissionLog WHERE FileName = ?", fileName);
        }

        public void UpdateVideoSyncStatus(int status, string fileName)
        {
            // The status number is written into the SQL as a quoted literal, while the file name
            // is bound as a parameter.
            eventLogDb.Query<VideoTransmissionLog>($"UPDATE {nameof(VideoTransmissionLog)} SET {nameof(VideoTransmissionLog.Status)} = '{status}' WHERE {nameof(VideoTransmissionLog.FileName)} = ?", fileName);
        }

        public void UpdateErrorDescription(string errorDescription, string fileName)
        {
            eventLogDb.Query<VideoTransmissionLog>("UPDATE VideoTransmissionLog SET ErrorDescription = ? WHERE FileName = ?", errorDescription, fileName);
        }

        public VideoTransmissionLog GetVideo(string fileName)
        {
            // Returns null when no row has this file name; if several rows match, the first one
            // returned is used.
            return eventLogDb.Query<VideoTransmissionLog>("SELECT * FROM VideoTransmissionLog WHERE FileName = ?", fileName).FirstOrDefault();
        }

        public List<VideoTransmissionLog> GetVideos(Guid organizationId, Guid portalUserId)
        {
            // Both ids are written into the SQL as quoted text rather than bound as parameters.
            return eventLogDb.Query<VideoTransmissionLog>($"SELECT * FROM {nameof(VideoTransmissionLog)} WHERE {nameof(VideoTransmissionLog.OrganizationId)} = '{organizationId}' AND {nameof(VideoTransmissionLog.PortalUserId)} = '{portalUserId}'");
        }

        public List<VideoTransmissionLog> GetLegacyVideos()
        {
            // Selects only rows whose Status was never set.
            return eventLogDb.Query<VideoTransmissionLog>("SELECT * FROM VideoTransmissionLog WHERE Status IS NULL");
        }

        public List<VideoTransmissionLog> GetVideosToSync()
        {
            // In SQL a NULL Status does not satisfy <> '4', so the rows returned by
            // GetLegacyVideos are not included here.
            return eventLogDb.Query<VideoTransmissionLog>("SELECT * FROM VideoTransmissionLog WHERE Status <> '4'");
        }

        public List<VideoTransmissionLog> GetVideosByStatus(int status)
        {
            return eventLogDb.Query<VideoTransmissionLog>($"SELECT * FROM {nameof(VideoTransmissionLog)} WHERE {nameof(VideoTransmissionLog.Status)} = '{status}'");
        }

        public bool IsVideoInLog(string fileName)
        {
            // Loads every matching row only to test whether the count is above zero.
            if (eventLogDb.Query<VideoTransmissionLog>("SELECT * FROM VideoTransmissionLog WHERE FileName = ?", fileName).Count > 0)
                return true;
            else return false;
        }

        public IList<T> GetAllByFK<T>(string column, object fk)
            where T : class, IEntity, new()
        {
            // The table name comes from the type name and the column text is inserted as is, so
            // column must be a real column name; only fk is bound as a parameter.
            var sql = string.Format("select * from {0} where {1} = ?", typeof(T).Name, column);
            var items = db.Query<T>(sql, fk);
            foreach (var item in items)
            {
                // Every result is attached, so its state is written back on the next Flush.
                SetPrivateField<Entity<T>>(item, "isTransient", false);
                lock (attachedEntities)
                {
                    attachedEntities.Add(item);
                }
            }
            return items;
        }

        public IList<T> GetAll<T>()
            where T : class, IEntity, new()
        {
            // Reads the whole table named after T and attaches every row, the same way GetAllByFK
            // does.
            var sql = string.Format("select * from {0}", typeof(T).Name);
            var items = db.Query<T>(sql);
            foreach (var item in items)
            {
                SetPrivateField<Entity<T>>(item, "isTransient", false);
                lock (attachedEntities)
                {
                    attachedEntities.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Sets a field declared on type T, found through the GetFieldInfo extension, on item. The
        /// callers use it to clear Entity&lt;T&gt;.isTransient.
        /// </summary>
        void SetPrivateField<T>(object item, string fieldName, object value)
        {
            typeof(T).GetFieldInfo(fieldName, true)
                .SetValue(item, value);
        }

        void SetPrivateField(Type type, object item, string fieldName, object value)
        {
            type.GetFieldInfo(fieldName, true).SetValue(item, value);
        }

        object GetPrivateField(Type type, object item, string fieldName)
        {
            return type.GetFieldInfo(fieldName, true).GetValue(item);
        }

        public void Dispose()
        {
            // Flush runs before Close so that queued writes and deletes reach the database before
            // the connections shut.
            Flush();
            Close();
        }

        public void Close()
        {
            db.Close();
            eventLogDb.Close();
        }

        public void ReloadConnection()
        {
            Close();
            eventLogDb.Close();
            // Builds new connection objects for both paths, replacing the closed ones.
            Initialize();
        }

        /// <summary>
        /// Each log call writes immediately to the event log database.
        /// </summary>
        public void AddToEventLog(EventLog log) => eventLogDb.Insert(log);

        public IList<EventLog> GetFromEventLog() => eventLogDb.List<EventLog>();

        public void DeleteFromEventLog(EventLog item) => eventLogDb.Delete(item);

        public void TruncateAllData()
        {
            // Both connections are closed before the file is deleted, and this method does not
            // reopen them; ReloadConnection does that.
            Close();
            if (Platform.FileSystem.FileExists(Paths.LocalDatabase))
            {
                Platform.FileSystem.DeleteFile(Paths.LocalDatabase);
            }
            DatabaseBootstrapper.Initialize("", "");
        }

        public void TruncateAllDataFromEventDb()
        {
            // Closes both connections, even though only the event log file is deleted.
            Close();
            if (Platform.FileSystem.FileExists(Paths.EventLogDatabase))
            {
                Platform.FileSystem.DeleteFile(Paths.EventLogDatabase);
            }
            DatabaseBootstrapper.Initialize("", "");
        }
    }
}

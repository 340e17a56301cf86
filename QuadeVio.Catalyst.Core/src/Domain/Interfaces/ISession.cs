/*
 * Declares the data-access session that repositories work through. It offers generic load, get,
 * query, count, insert, save and delete for classes that implement IEntity and have a
 * parameterless constructor. It also provides transaction control, raw SQL execution, bulk inserts
 * and truncation. Separate members handle an event log and a video transmission log, which is
 * keyed by file name and tracks an integer sync status and error text.
 */
using QuadeVio.Catalyst.RealmDomain;
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISession
    {
        T Load<T>(object id) where T : class, IEntity, new();

        T Get<T>(object id) where T : class, IEntity, new();

        bool Insert(object obj);

        int GetTableCount<T>() where T : class, IEntity, new();

        bool DeleteObject(object obj);

        void Save(IEntity entity);

        void Flush();

        void RemoveTargetsFromAttachedEntities();

        void RemoveBehaviorsFromAttachedEntities();

        IList<T> GetAllByFK<T>(string column, object fk) where T : class, IEntity, new();

        void Dispose();

        void Close();

        void Delete(IEntity entity);

        /// <summary>
        /// Work begun here is expected to end with either Commit or RollBack.
        /// </summary>
        void BeginTransaction();

        void RollBack();

        void Commit();

        /// <summary>
        /// The flag chooses whether the returned entities are attached to this session; args fill
        /// the query's parameters.
        /// </summary>
        IList<T> Query<T>(string query, bool attachEntitiesToSession, params object[] args) where T : class, IEntity, new();

        /// <summary>
        /// This overload takes only SQL text, while the one below also passes parameter values.
        /// </summary>
        void ExecuteNonQuery(string format);

        IList<T> GetAll<T>() where T : class, IEntity, new();

        List<T> GetAllFromTable<T>() where T : class, IEntity, new();

        void TruncateAllData();

        void AddToEventLog(EventLog log);

        IList<EventLog> GetFromEventLog();

        void DeleteFromEventLog(EventLog item);

        void ExecuteNonQuery(string sql, params object[] items);

        /// <summary>
        /// Takes the SQL text plus one list per prompt code column.
        /// </summary>
        void ExecuteNonQueryPromptCodes(string sql, List<Guid> promptCodeId, List<Guid?> studentCaseId, List<Guid> organizationId, List<int> sortOrder, List<bool> independent,
            List<bool> isDeleted, List<string> label, List<string> abbreviations, List<bool> dtt, List<bool> toileting, List<bool> taskAnalysis, List<bool> baseline,
            List<bool> maintenance, List<int?> position);

        /// <summary>
        /// Takes the SQL text plus one list per prompt schedule code column.
        /// </summary>
        void ExecuteNonQueryPromptScheduleCodes(string sql, List<long> id, List<long> promptScheduleIds, List<Guid> organizationId, List<int> position, List<Guid> promptCodeId);

        /// <summary>
        /// Takes the SQL text plus one list per form entry column.
        /// </summary>
        void ExecuteNonQueryFormEntries(string sql, List<Guid> formEntryIds, List<int> types, List<string> texts, List<Guid> formAnswerTypeIds, List<int> sortOrders, List<bool> isRequired,
            List<string> customEntryIdentifier, List<Guid> formIds, List<string> formAnswerNames, List<DateTime?> dateDeleted, List<DateTime> dateLastUpdated, List<bool> isDeleted,
            List<Guid> organizationIds);

        /// <summary>
        /// Takes the SQL text plus one list per form entry parameter column.
        /// </summary>
        void ExecuteNonQueryFormEntryParameter(string sql, List<Guid> ids, List<Guid> formAnswerTypeIds, List<Guid> formEntryIds, List<Guid> formIds, List<DateTime> dateLastUpdated,
         List<bool> isDeleted, List<string> names, List<string> values);

        void ReloadConnection();

        /// <summary>
        /// Targets the event database, separate from TruncateAllData above.
        /// </summary>
        void TruncateAllDataFromEventDb();

        void DeleteFromVideoTransmissionLog(string fileName);

        void AddToVideoLog(VideoTransmissionLog log);

        bool IsVideoInLog(string fileName);

        /// <summary>
        /// Sets the status of the video log entry with this file name.
        /// </summary>
        void UpdateVideoSyncStatus(int status, string fileName);

        void UpdateErrorDescription(string errorDescription, string fileName);

        List<VideoTransmissionLog> GetVideosByStatus(int status);

        List<VideoTransmissionLog> GetVideos(Guid organizationId, Guid portalUserId);

        VideoTransmissionLog GetVideo(string fileName);

        List<VideoTransmissionLog> GetVideosToSync();

        /// <summary>
        /// Returns a distinct set from GetVideosToSync, under its own criteria.
        /// </summary>
        List<VideoTransmissionLog> GetLegacyVideos();
    }
}

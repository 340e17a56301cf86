/*
 * Reads and writes sync timestamps held by the shared repository, each identified by a log id
 * together with a SyncLogType, so one id can carry separate dates for different log types.
 */
using System;
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Core.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Shared.Enums;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class SyncLogRepository : ISyncLogRepository
    {
        /// <summary>
        /// Returns null when no log exists for this id and type, which lets callers tell a log that
        /// was never synced from one with a stored date.
        /// </summary>
        public DateTime? GetLastSyncDate(Guid logId, SyncLogType syncLogType)
        {
            var syncLog = AppSingleton.Repository.GetSyncLog(logId, syncLogType);
            if (syncLog == null)
            {
                return null;
            }
            return syncLog.LastSyncDate;
        }

        public bool UpdateLastSyncDate(Guid logId, SyncLogType syncLogType, DateTime syncDate)
        {
            AppSingleton.Repository.UpdateLastSyncDate(logId, syncLogType, syncDate);
            // Always true; a failure shows up only as an exception from the underlying call.
            return true;
        }

        public SyncLog GetSyncLog(Guid logId, SyncLogType syncLogType)
        {
            return AppSingleton.Repository.GetSyncLog(logId, syncLogType);
        }

        public void DeleteSyncLog(Guid logId, SyncLogType syncLogType)
        {
            AppSingleton.Repository.DeleteSyncLog(logId, syncLogType);
        }
    }
}

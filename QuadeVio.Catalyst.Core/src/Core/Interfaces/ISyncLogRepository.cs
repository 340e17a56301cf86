/*
 * Declares reading, updating and deleting sync timestamps keyed by a log id together with a
 * SyncLogType.
 */
using QuadeVio.Catalyst.Core.Domain;
using QuadeVio.Catalyst.Shared.Enums;
using System;

namespace QuadeVio.Catalyst.Core.Interfaces
{
    public interface ISyncLogRepository
    {
        SyncLog GetSyncLog(Guid logId, SyncLogType syncLogType);

        /// <summary>
        /// The nullable return leaves room for a pair with no recorded date.
        /// </summary>
        DateTime? GetLastSyncDate(Guid logId, SyncLogType syncLogType);

        bool UpdateLastSyncDate(Guid logId, SyncLogType syncLogType, DateTime syncDate);

        void DeleteSyncLog(Guid logId, SyncLogType syncLogType);
    }
}

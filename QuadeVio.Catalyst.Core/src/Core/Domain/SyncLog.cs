/*
 * Records when a sync of a given kind last happened for a log id, with SQLite assigning the row
 * key.
 */
using QuadeVio.Catalyst.Domain;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Core.Domain
{
    public class SyncLog : Entity<SyncLog>
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public Guid LogId { get; set; }

        public DateTime LastSyncDate { get; set; }

        /// <summary>
        /// This is an int, while ISyncLogRepository takes SyncLogType values.
        /// </summary>
        public int LogType { get; set; }
    }
}

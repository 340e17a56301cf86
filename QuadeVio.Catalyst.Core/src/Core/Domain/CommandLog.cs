/*
 * Defines one logged command as a SQLite-mapped entity. Each record is tagged with its
 * organization, user, device, creation time, UTC offset and a nullable count of sync attempts.
 */
using QuadeVio.Catalyst.Domain;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Core.Domain
{
    public class CommandLog : Entity<CommandLog>
    {
        /// <summary>
        /// SQLite assigns Id on insert because of AutoIncrement, so a new instance can leave it at
        /// zero.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid UserId { get; set; }
        public string CommandType { get; set; }
        public string CommandText { get; set; }
        public DateTime CreatedDate { get; set; }
        public long UTCOffset { get; set; }
        public string DeviceId { get; set; }
        public int? SyncAttempts { get; set; }
    }
}

/*
 * Defines one queued sync entry per student, carrying owner ids, a tick timestamp and integer
 * instruction and status codes.
 */
using QuadeVio.Catalyst.Domain;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Core.Domain
{
    public class StudentSyncQueue : Entity<StudentSyncQueue>
    {
        /// <summary>
        /// StudentId is the primary key, so the table holds at most one row per student.
        /// </summary>
        [PrimaryKey]
        public Guid StudentId { get; set; }
        public Guid OrgId { get; set; }
        public Guid UserId { get; set; }
        public long Ticks { get; set; }
        public int Instruction { get; set; }
        public int Status { get; set; }
    }
}

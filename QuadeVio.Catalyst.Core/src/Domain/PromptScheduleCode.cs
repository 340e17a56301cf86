/*
 * Links a prompt schedule to a prompt code as one SQLite row keyed by a long, with an indexed
 * nullable Position.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class PromptScheduleCode : Entity<PromptScheduleCode>
    {
        [PrimaryKey]
        public virtual long Id { get; set; }

        public virtual long PromptScheduleId { get; set; }
        public virtual Guid PromptCodeId { get; set; }

        [Indexed]
        public virtual int? Position { get; set; }
        public virtual Guid OrganizationId { get; set; }
    }
}

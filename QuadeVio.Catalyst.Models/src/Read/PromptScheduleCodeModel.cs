using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class PromptScheduleCodeModel
    {
        public long Id { get; set; }
        public long PromptScheduleId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid PromptCodeId { get; set; }
        // int, not int?: the batch insert needs List<int>; the SQLite entity's int? accepts it.
        public int Position { get; set; }
    }
}

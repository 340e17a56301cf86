using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class FormEntryParameterModel
    {
        public Guid Id { get; set; }
        public Guid FormAnswerTypeId { get; set; }
        public Guid FormEntryId { get; set; }
        public Guid FormId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        // DateTime, not DateTime?: the batch insert needs List<DateTime> and the SQLite entity is DateTime.
        public DateTime DateLastUpdated { get; set; }
        public bool IsDeleted { get; set; }
    }
}

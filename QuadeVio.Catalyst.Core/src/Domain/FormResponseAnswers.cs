/*
 * Stores one answer to a form entry within a form response as a SQLite row keyed by its own Guid,
 * with a UTC timestamp.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class FormResponseAnswers : Entity<FormResponseAnswers>
    {
        [PrimaryKey]
        public Guid FormResponseAnswerId { get; set; }
        public Guid FormResponseId { get; set; }
        public Guid FormEntryId { get; set; }
        public string Answer { get; set; }
        public DateTime ResponseTimeStampUtc { get; set; }
    }
}

/*
 * Stores one SQLite row that links a therapist, a form and a student case to a draft id; the three
 * link columns are indexed for lookups.
 */
namespace QuadeVio.Catalyst.Domain.Assessments
{
    using System;
    using SQLite;

    public class FormsDraftLookup : Entity<FormsDraftLookup>
    {
        [PrimaryKey]
        public Guid LookupId { get; set; }
        [Indexed]
        public Guid TherapistId { get; set; }
        [Indexed]
        public Guid FormId { get; set; }
        [Indexed]
        public Guid StudentCaseId { get; set; }
        public Guid DraftId { get; set; }
    }
}

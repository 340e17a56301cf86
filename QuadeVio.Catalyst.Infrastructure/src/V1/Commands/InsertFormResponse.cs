/*
 * Marked obsolete, so any use is flagged with a message pointing to RecordFormResponse. Every
 * property has a public setter, and only FormResponseId gets a value, a new Guid, at construction.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    [Obsolete("InserFormResponse command is obsolete. User RecordFormResponse command")]
    public class InsertFormResponse : BaseCommand, ICommand
    {
        public Guid FormResponseId { get; set; }
        public Guid FormId { get; set; }
        public Guid OrganizationId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid TherapistId { get; set; }
        public DateTime? ResponseTimeStampUtc { get; set; }
        public double? ResponseTimeStampOffset { get; set; }
        
        public InsertFormResponse()
        {
            FormResponseId = Guid.NewGuid();
        }



        /// <summary>
        /// Empty, so a command with every other field left at its default passes.
        /// </summary>
        public void Validate()
        {
        }
    }
}

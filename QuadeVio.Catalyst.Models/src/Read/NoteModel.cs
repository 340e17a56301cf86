/*
 * A note on a student case with its therapist, title, body and UTC timestamp.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class NoteModel
    {
        public Guid NoteId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid TherapistId { get; set; }
        public string TherapistName { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public DateTime TimeStampUtc { get; set; }
        /// <summary>
        /// Stored as a double next to the UTC timestamp.
        /// </summary>
        public double TimeStampOffset { get; set; }
        public bool IsDeleted { get; set; }
    }
}

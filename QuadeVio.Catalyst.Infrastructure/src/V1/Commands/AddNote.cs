/*
 * Command carrying a therapist's note on a student case: title, body, author id and name, a UTC
 * time stamp and its offset. The short constructor creates a new note id and takes the current UTC
 * time, then chains to the full constructor, which stores every value exactly as given.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class AddNote : BaseCommand, ICommand
    {
        public Guid StudentCaseId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public Guid TherapistId { get; set; }
        public string TherapistName { get; set; }
        public DateTime TimeStampUtc { get; set; }
        public double TimeStampOffset { get; set; }
        public Guid NoteId { get; set; }
        public AddNote(Guid studentCaseId, string title, string body, Guid therapistId, string therapistName, double offset)
            : this(Guid.NewGuid(), studentCaseId, title, body, therapistId, therapistName, DateTime.UtcNow, offset)
        {

        }
        public AddNote(Guid noteId, Guid studentCaseId, string title, string body, Guid therapistId, string therapistName, DateTime timestamp, double offset)
        {
            StudentCaseId = studentCaseId;
            Title = title;
            Body = body;
            TherapistId = therapistId;
            TherapistName = therapistName;
            NoteId = noteId;
            TimeStampUtc = timestamp;
            TimeStampOffset = offset;
        }

        /// <summary>
        /// The body is empty, so no checks run and any title or body, including null, is accepted.
        /// </summary>
        public void Validate()
        {
            //must have
        }
    }
}

/*
 * Command for a note draft, with the same fields as AddNote. The single constructor always stamps
 * the current UTC time itself rather than taking one from the caller.
 */
using System;
namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class AddNoteDraft : BaseCommand, ICommand
    {
        public Guid StudentCaseId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public Guid TherapistId { get; set; }
        public string TherapistName { get; set; }
        public DateTime TimeStampUtc { get; set; }
        public double TimeStampOffset { get; set; }
        public Guid NoteId { get; set; }
        public AddNoteDraft(Guid noteId, Guid studentCaseId, string title, string body, Guid therapistId, string therapistName, double offset)
        {
            StudentCaseId = studentCaseId;
            Title = title;
            Body = body;
            TherapistId = therapistId;
            TherapistName = therapistName;
            // An empty id is replaced with a fresh one; any other id is kept as passed.
            NoteId = noteId == Guid.Empty ? Guid.NewGuid() : noteId;
            TimeStampUtc = DateTime.UtcNow;
            TimeStampOffset = offset;
            // Sets the flag inherited from BaseCommand to false; AddNote does not set it in its
            // constructors.
            ShouldSendToServer = false;
        }

        public void Validate()
        {
            //must have
        }
    }
}

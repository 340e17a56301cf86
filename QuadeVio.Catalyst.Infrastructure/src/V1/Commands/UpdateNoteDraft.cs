/*
 * Holds a new title and body for the note draft NoteId, stamped with the UTC time at construction
 * and the caller's offset. ShouldSendToServer is set false before the other fields, and Validate
 * accepts any value, including a null title or body.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class UpdateNoteDraft : BaseCommand, ICommand
    {
        public string Title { get; set; }
        public string Body { get; set; }
        public DateTime TimeStampUtc { get; set; }
        public double TimeStampOffset { get; set; }
        public Guid NoteId { get; set; }

        public UpdateNoteDraft(Guid noteId, string title, string body, double offset)
        {
            ShouldSendToServer = false;
            Title = title;
            Body = body;
            NoteId = noteId;
            TimeStampUtc = DateTime.UtcNow;
            TimeStampOffset = offset;

        }

        public void Validate()
        {
        }
    }
}

/*
 * Saves a final note from an AddNote command: it loads the note with the command's id or starts a
 * new one, copies every field, clears the draft flag and saves the note through the session.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class AddNoteHandler : BaseCommandHandler<AddNote>
    {
        public AddNoteHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(AddNote cmd)
        {
            var note = Session.Get<Note>(cmd.NoteId) ?? new Note { NoteId = cmd.NoteId };
            note.StudentCaseId = cmd.StudentCaseId;
            note.Title = cmd.Title;
            note.Body = cmd.Body;
            note.TherapistId = cmd.TherapistId;
            note.TherapistName = cmd.TherapistName;
            note.TimeStampUtc = cmd.TimeStampUtc;
            note.TimeStampOffset = cmd.TimeStampOffset;
            // Finishing an existing draft reuses its record, so the draft becomes the final note
            // rather than leaving two records.
            note.IsDraft = false;
            Session.Save(note);
        }
    }
}

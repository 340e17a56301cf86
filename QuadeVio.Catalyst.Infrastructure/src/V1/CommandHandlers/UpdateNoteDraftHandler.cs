/*
 * Overwrites an existing note's title, body and timestamp from the command and marks it as a
 * draft.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class UpdateNoteDraftHandler : BaseCommandHandler<UpdateNoteDraft>
    {
        public UpdateNoteDraftHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(UpdateNoteDraft cmd)
        {
            var note = Session.Load<Note>(cmd.NoteId);
            note.Title = cmd.Title;
            note.Body = cmd.Body;
            note.TimeStampUtc = cmd.TimeStampUtc;
            note.TimeStampOffset = cmd.TimeStampOffset;
            // IsDraft is set to true on every update, even if the note was not a draft before.
            note.IsDraft = true;
        }
    }
}

/*
 * Updates the note on a functional-analysis ordered session, loaded by the command's SessionId,
 * through the entity's UpdateNote method.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.Assessments;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class SaveFANoteHandler : BaseCommandHandler<SaveFANote>
    {
        public SaveFANoteHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(SaveFANote cmd)
        {
            var orderedSession = Session.Load<FuntionalAnalysisOrderedSession>(cmd.SessionId);
            // The entity is not passed to Save here, unlike the create handlers.
            orderedSession.UpdateNote(cmd.Note);
        }
    }
}

/*
 * Loads the Target by id, has it create a note from the command's text, therapist, location and
 * timestamps, then saves the returned note; the Target itself is not saved here.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class AddTargetNoteHandler : BaseCommandHandler<AddTargetNote>
	{
		public AddTargetNoteHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(AddTargetNote cmd)
		{
			var target = Session.Load<Target>(cmd.TargetId);
			var note = target.AddTargetNote(cmd.TargetNoteId, cmd.Text, cmd.TherapistId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset);
			Session.Save(note);
		}
	}
}

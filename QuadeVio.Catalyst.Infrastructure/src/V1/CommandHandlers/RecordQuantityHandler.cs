/*
 * Loads the Target and lets its RecordQuantity turn the quantity, session kind, therapist, data
 * id, location and timestamps into a data object, which is then saved. The Target is not saved
 * explicitly.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordQuantityHandler : BaseCommandHandler<RecordQuantity>
	{
		public RecordQuantityHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordQuantity cmd)
		{
			var target = Session.Load<Target>(cmd.TargetId);
			var quantityData = target.RecordQuantity(cmd.Quantity, cmd.SessionKind, cmd.TherapistId, cmd.DataId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset);
			Session.Save(quantityData);
		}

	}
}

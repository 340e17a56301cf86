/*
 * Records a frequency event for a target with therapist and optional location, stamped with the
 * UTC time at construction. Unlike the other Record commands it carries no DataId.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordTargetFrequency : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid? LocationId { get; private set; }
		public Guid TherapistId { get; private set; }
		/// <summary>
		/// Nullable, so callers can pass neither true nor false; all three states are kept as
		/// given.
		/// </summary>
		public bool? Increase { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }

		public RecordTargetFrequency(
			Guid targetId,
			Guid? locationId,
			Guid therapistId,
			bool? increase,
			double timestampOffset
		)
		{
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timestampOffset;

			TargetId = targetId;
			LocationId = locationId;
			TherapistId = therapistId;
			Increase = increase;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
		}
	}
}

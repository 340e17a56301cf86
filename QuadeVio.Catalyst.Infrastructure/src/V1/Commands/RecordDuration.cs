/*
 * Records a measured duration in whole seconds for a target, with therapist, optional location and
 * session kind. Construction stamps the current UTC time and draws a fresh DataId; Validate checks
 * only the target and therapist ids.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordDuration : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		/// <summary>
		/// Stored as given with no range check, so zero or negative values pass Validate.
		/// </summary>
		public int DurationInSeconds { get; private set; }
		public SessionKind SessionKind { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public Guid DataId { get; private set; }

		public RecordDuration(
			Guid targetId,
			Guid therapistId,
			Guid? locationId,
			int durationInSeconds,
			SessionKind sessionKind,
			double timeStampOffset
		)
		{
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timeStampOffset;

			DataId = System.Guid.NewGuid();
			TargetId = targetId;
			TherapistId = therapistId;
			LocationId = locationId;
			DurationInSeconds = durationInSeconds;
			SessionKind = sessionKind;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
		}
	}
}

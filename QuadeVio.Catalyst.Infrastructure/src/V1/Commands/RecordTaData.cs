/*
 * Collects the step results of one TA run for a target under a new TAId, with therapist, optional
 * location, session kind and a UTC stamp taken at construction. Steps starts empty and grows
 * through AddStep; Validate ignores the steps entirely.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordTAData : BaseCommand, ICommand
	{
		public IList<RecordTAStep> Steps { get; private set; }
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public SessionKind SessionKind { get; private set; }
		public Guid TAId { get; set; }

		public RecordTAData(
			Guid targetId,
			Guid therapistId,
			Guid? locationId,
			SessionKind sessionKind,
			double timestampOffset
		)
		{
			TargetId = targetId;
			TherapistId = therapistId;
			LocationId = locationId;
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timestampOffset;
			SessionKind = sessionKind;
			TAId = System.Guid.NewGuid();
			Steps = new List<RecordTAStep>();
		}

		/// <summary>
		/// Appends in call order with no duplicate check, so the same step may be added twice.
		/// </summary>
		public void AddStep(RecordTAStep data)
		{
			Steps.Add(data);
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
		}
	}
}

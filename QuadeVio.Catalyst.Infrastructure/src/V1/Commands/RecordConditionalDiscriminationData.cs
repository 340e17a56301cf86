/*
 * Groups the stimulus responses of one conditional discrimination trial under a new TrialId, with
 * target, therapist, session kind, optional location and a UTC stamp. The constructor starts with
 * an empty list, and callers fill it through AddTrialResponses.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordConditionalDiscriminationData : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid TrialId { get; private set; }
		public IList<RecordConditionalDiscriminationStimulus> TrialResponses { get; private set; }
		public Guid TherapistId { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public SessionKind SessionKind { get; private set; }
		public Guid? LocationId { get; private set; }

		public RecordConditionalDiscriminationData(
			Guid targetId,
			Guid therapistId,
			double timeStampOffset, 
			SessionKind sessionKind,
			Guid? locationId
		)
		{
			TargetId = targetId;
			TrialId = Guid.NewGuid();
			TrialResponses = new List<RecordConditionalDiscriminationStimulus>();
			TherapistId = therapistId;
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timeStampOffset;
			SessionKind = sessionKind;
			LocationId = locationId;
		}

		/// <summary>
		/// Replaces the list reference rather than appending, so a second call discards the first
		/// list and a null argument leaves TrialResponses null.
		/// </summary>
		public void AddTrialResponses(IList<RecordConditionalDiscriminationStimulus> TrialResponses)
		{
			this.TrialResponses = TrialResponses;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TrialId);
			ValidateGuid(TherapistId);
		}
	}
}

/*
 * Carries a free-text anecdote about a target with therapist, optional location, session kind, a
 * UTC stamp taken at construction and a new DataId. IncreaseTrialCount is passed through from the
 * caller; only the target and therapist ids are validated.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordAnecdote : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		public string Text { get; private set; }
		public SessionKind SessionKind { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public Guid DataId { get; private set; }
		/// <summary>
		/// The one publicly settable property, so it can still be changed after construction.
		/// </summary>
		public bool IncreaseTrialCount { get; set; }

		public RecordAnecdote(Guid targetId, Guid therapistId, Guid? locationId, string text, SessionKind sessionKind, double timeStampOffset, bool increaseTrialCount)
		{
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timeStampOffset;
			IncreaseTrialCount = increaseTrialCount;

			DataId = System.Guid.NewGuid();
			TargetId = targetId;
			TherapistId = therapistId;
			LocationId = locationId;
			Text = text;
			SessionKind = sessionKind;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
		}
	}
}

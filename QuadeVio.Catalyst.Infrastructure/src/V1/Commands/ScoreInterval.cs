/*
 * Scores one numbered interval of a session for a target: whether the behavior was exhibited, with
 * the session's start and end times. A new IntervalDataId is drawn per instance, and Validate
 * accepts everything.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class ScoreInterval : BaseCommand, ICommand
	{
		public ScoreInterval(
			Guid targetId,
			Guid therapistId,
			DateTime timestampUtc,
			bool hasExhibited,
			int intervalNumber,
			Guid sessionId,
			DateTime sessionStartUtc,
			DateTime sessionEndUtc,
			double timestampOffset
		)
		{
			TargetId = targetId;
			IntervalDataId = Guid.NewGuid();
			TherapistId = therapistId;
			// Unlike the Record commands, the timestamp comes from the caller rather than
			// DateTime.UtcNow.
			TimeStampUtc = timestampUtc;
			HasExhibited = hasExhibited;
			IntervalNumber = intervalNumber;
			SessionId = sessionId;
			SessionStartUtc = sessionStartUtc;
			SessionEndUtc = sessionEndUtc;
			TimeStampOffset = timestampOffset;
		}

		public Guid IntervalDataId { get; set; }
		public Guid TargetId { get; set; }
		public Guid TherapistId { get; set; }
		public bool HasExhibited { get; set; }
		public int IntervalNumber { get; set; }
		public Guid SessionId { get; set; }
		public DateTime TimeStampUtc { get; set; }
		public DateTime SessionStartUtc { get; set; }
		public DateTime SessionEndUtc { get; set; }
		public double TimeStampOffset { get; private set; }
		/// <summary>
		/// Not set by the constructor, so it stays 0 until assigned.
		/// </summary>
		public int TargetKind { get; set; }

		public void Validate()
		{

		}
	}
}

/*
 * Captures a note written against a target: target, therapist, optional location and text, stamped
 * with the current UTC time and the caller's offset. Validate checks only the two required ids, so
 * Text and LocationId may be anything.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class AddTargetNote : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		public string Text { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public Guid TargetNoteId { get; private set; }

		public AddTargetNote(Guid targetId, Guid therapistId, string text, double timeStampOffset, Guid? locationId)
		{
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timeStampOffset;
			// A new id is drawn on every construction, so two notes with identical inputs still
			// get distinct TargetNoteId values.
			TargetNoteId = Guid.NewGuid();

			TargetId = targetId;
			TherapistId = therapistId;
			LocationId = locationId;
			Text = text;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
		}
	}
}

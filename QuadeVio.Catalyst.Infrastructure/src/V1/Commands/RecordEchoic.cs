/*
 * Records an echoic response for a target, scored on five optional dimensions, with therapist,
 * location, session kind, a new DataId and a construction-time UTC stamp. A sound clip can be
 * added afterwards with AttachSound, which stores it as a Base64 string.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordEchoic : BaseCommand, ICommand
	{
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		/// <summary>
		/// Each of the five scores is nullable, so any dimension may be left unscored; no range is
		/// enforced.
		/// </summary>
		public float? Volume { get; private set; }
		public float? Articulation { get; private set; }
		public float? Intonation { get; private set; }
		public float? Speed { get; private set; }
		public float? Rhythm { get; private set; }
		public SessionKind SessionKind { get; private set; }
		public Guid DataId { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public string SoundFileBase64String { get; private set; }

		public RecordEchoic(
			Guid targetId,
			Guid therapistId,
			Guid? locationId,
			float? volume,
			float? articulation,
			float? intonation,
			float? speed,
			float? rhythm,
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
			Volume = volume;
			Articulation = articulation;
			Intonation = intonation;
			Speed = speed;
			Rhythm = rhythm;
			SessionKind = sessionKind;
		}

		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
		}

		/// <summary>
		/// A second call overwrites the earlier clip; a null array makes Convert.ToBase64String
		/// throw ArgumentNullException.
		/// </summary>
		public void AttachSound(byte[] fileBytes)
		{
			SoundFileBase64String = Convert.ToBase64String(fileBytes);
		}
	}
}

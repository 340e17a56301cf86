/*
 * Persists a timed observation of a target as a Realm object, with the duration given in whole
 * seconds. Like the other record types here, it stores Guids as strings and keys each record by
 * its own id.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
	public class TargetDurationData : RealmObject
	{
		public TargetDurationData()
		{
		}

		public TargetDurationData(
			Guid targetDataId,
			Guid targetId,
			Guid therapistId,
			double timeStampOffset,
			DateTimeOffset timeStampUTC,
			int sessionKind,
			Guid? locationId,
			int durationInSeconds
		)
		{
			// Every Guid is stored through ToString, so lookups must compare against that string
			// form.
			TargetDataId = targetDataId.ToString();
			TargetId = targetId.ToString();
			TherapistId = therapistId.ToString();
			TimeStampOffset = timeStampOffset;
			SessionKind = sessionKind;
			TimestampUTC = timeStampUTC;
			// A null locationId is stored as an empty string.
			LocationId = locationId.ToString();
			DurationInSeconds = durationInSeconds;
		}

		[PrimaryKey]
		public string TargetDataId { get; protected internal set; }

		public DateTimeOffset TimeStampUtc { get; protected internal set; }

        public double TimeStampOffset { get; protected internal set; }

        public int SessionKind { get; protected internal set; }

        public int DurationInSeconds { get; protected internal set; }

		public DateTimeOffset TimestampUTC { get; protected internal set; }

		[Indexed]
		public string TargetId { get; protected internal set; }

		public string TherapistId { get; protected internal set; }

		public string LocationId { get; protected internal set; }
	}
}

/*
 * Stores a recorded quantity for a target as a Realm object, with its Guid ids kept as strings;
 * TargetId is indexed so the records of one target can be queried quickly.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
	public class TargetQuantityData : RealmObject
	{
		public TargetQuantityData()
		{
		}

		public TargetQuantityData(Guid targetDataId, Guid targetId, Guid therapistId, double timeStampOffset, DateTimeOffset timeStampUtc, int quantity, int sessionKind, Guid? locationId)
		{
			TargetDataId = targetDataId.ToString();
			TargetId = targetId.ToString();
			TherapistId = therapistId.ToString();
			TimeStampOffset = timeStampOffset;
			TimeStampUtc = timeStampUtc;
			Quantity = quantity;
			SessionKind = sessionKind;
			// A null locationId becomes an empty string here, not null, because Nullable ToString
			// returns "" when it has no value.
			LocationId = locationId.ToString();
		}

		[PrimaryKey]
		public string TargetDataId { get; protected internal set; }

		[Indexed]
		public string TargetId { get; protected internal set; }

		public string TherapistId { get; protected internal set; }

		public int SessionKind { get; protected internal set; }

		public int Quantity { get; protected internal set; }

		public DateTimeOffset TimeStampUtc { get; protected internal set; }

		public double TimeStampOffset { get; protected internal set; }

		public string LocationId { get; protected internal set; }
	}
}

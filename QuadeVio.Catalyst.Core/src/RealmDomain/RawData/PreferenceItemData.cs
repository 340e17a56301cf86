/*
 * Stores one recorded preference item as a Realm object. The constructor turns each Guid into its
 * string form and fills every field. The setters are protected internal, so values change only
 * inside this assembly or in subclasses.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
	public class PreferenceItemData : RealmObject
	{
		/// <summary>
		/// Realm needs a parameterless constructor to build the objects it reads back; this one
		/// leaves every field at its default.
		/// </summary>
		public PreferenceItemData()
		{
		}

		public PreferenceItemData(Guid id, Guid preferenceItemId, Guid preferenceId, double timeStampOffset, DateTime timeStampUtc, Guid sessionId,
			int sessionIndex, string itemName, int measurement, int? value, DateTimeOffset? durationEnd, bool isComplete)
		{
			PreferenceItemDataId = id.ToString();
			PreferenceItemId = preferenceItemId.ToString();
			PreferenceId = preferenceId.ToString();
			TimeStampOffset = timeStampOffset;
			// The DateTime converts implicitly to DateTimeOffset: a Utc value gets offset zero,
			// while a Local or Unspecified value takes the device's local offset.
			TimeStampUtc = timeStampUtc;
			SessionId = sessionId.ToString();
			SessionIndex = sessionIndex;
			ItemName = itemName;
			Measurement = measurement;
			Value = value;
			DurationEnd = durationEnd;
			IsComplete = isComplete;
		}

		[PrimaryKey]
		public string PreferenceItemDataId { get; protected internal set; }

		public string PreferenceItemId { get; protected internal set; }

		public string PreferenceId { get; protected internal set; }

		public string SessionId { get; protected internal set; }

		public int SessionIndex { get; protected internal set; }

		public string ItemName { get; protected internal set; }

		public int Measurement { get; protected internal set; }

		public int? Value { get; protected internal set; }

		public DateTimeOffset? DurationEnd { get; protected internal set; }

		public bool IsComplete { get; protected internal set; }

		public DateTimeOffset TimeStampUtc { get; protected internal set; }

		public double TimeStampOffset { get; protected internal set; }
	}
}

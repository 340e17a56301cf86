/*
 * Persists one free-text anecdote about a target as a Realm object, keyed by its own record id;
 * the typed constructor converts every Guid to its string form for storage.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
	public class TargetAnecdoteData : RealmObject
	{
		/// <summary>
		/// Realm needs this parameterless constructor to rebuild stored objects.
		/// </summary>
		public TargetAnecdoteData()
		{
		}

		public TargetAnecdoteData(Guid targetDataId, Guid targetId, Guid therapistId, double timeStampOffset, DateTimeOffset timeStampUTC, string text, int sessionKind, Guid? locationId)
		{
			TargetDataId = targetDataId.ToString();
			TargetId = targetId.ToString();
			TherapistId = therapistId.ToString();
			TimeStampOffset = timeStampOffset;
			SessionKind = sessionKind;
			TimeStampUtc = timeStampUTC;
			Text = text;
			// A null locationId yields an empty string here, not null.
			LocationId = locationId.ToString();
		}

		[PrimaryKey]
		public string TargetDataId { get; protected internal set; }

		public string TargetId { get; protected internal set; }

		public string TherapistId { get; protected internal set; }

		public int SessionKind { get; protected internal set; }

		public string Text { get; protected internal set; }

		public DateTimeOffset TimeStampUtc { get; protected internal set; }

		public double TimeStampOffset { get; protected internal set; }

		public string LocationId { get; protected internal set; }
	}
}

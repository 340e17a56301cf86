/*
 * Persists one recorded response to a target as a Realm object, noting whether it was independent
 * and which prompt code applied. Guid inputs are stored as strings, and the prompt code's
 * abbreviation is kept beside its id exactly as passed in.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain.RawData
{
	public class TargetData : RealmObject
	{
		public TargetData()
		{
		}

		public TargetData(
			Guid targetDataId,
			Guid targetId,
			Guid therapistId,
			double timeStampOffset,
			DateTimeOffset timeStampUTC,
			int sessionKind,
			bool independentResponse,
			Guid prompCodeId, 
			Guid? locationId,
		    string promptCodeAbbrev
		)
		{
			TargetDataId = targetDataId.ToString();
			TargetId = targetId.ToString();
			TherapistId = therapistId.ToString();
			TimeStampOffset = timeStampOffset;
			SessionKind = sessionKind;
			IndependentResponse = independentResponse;
			PromptCodeId = prompCodeId.ToString();
			TimestampUTC = timeStampUTC;
			LocationId = locationId.ToString();
		    PromptCodeAbbrev = promptCodeAbbrev;
		}

		/// <summary>
		/// Realm keeps this key unique among TargetData objects, so each record needs its own id.
		/// </summary>
		[PrimaryKey]
		public string TargetDataId { get; protected internal set; }

		/// <summary>
		/// Indexed so that queries filtering by target run faster.
		/// </summary>
		[Indexed]
		public string TargetId { get; protected internal set; }

		public string TherapistId { get; protected internal set; }

		public double TimeStampOffset { get; protected internal set; }

		public int SessionKind { get; protected internal set; }

		public bool IndependentResponse { get; protected internal set; }

		public string PromptCodeId { get; protected internal set; }

		public string PromptCodeAbbrev { get; protected internal set; }

		public DateTimeOffset TimestampUTC { get; protected internal set; }

		public string LocationId { get; protected internal set; }
    }
}

/*
 * Records a toileting event for a target: prompt code and abbreviation, independence, session
 * kind, an optional duration and five void flags, with a new DataId and UTC stamp set after the
 * other fields. Unlike most Record commands, Validate checks no ids; it only requires at least one
 * of the five flags to be set.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordToiletEvent : BaseCommand, ICommand
	{
		public Guid DataId { get; private set; }
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		public Guid PromptCodeId { get; private set; }
		public string Abbreviation { get; private set; }
		public bool IndependentResponse { get; private set; }
		public DateTime TimeStampUtc { get; private set; }
		public double TimeStampOffset { get; private set; }
		public SessionKind SessionKind { get; private set; }
		public bool BmOn { get; private set; }
		public bool BmOff { get; private set; }
		public bool UriOn { get; private set; }
		public bool UriOff { get; private set; }
		public bool NoVoid { get; private set; }
		/// <summary>
		/// Null when no duration was recorded; it is not checked against the flags.
		/// </summary>
		public int? Duration { get; private set; }
		
		public RecordToiletEvent(Guid targetId, Guid therapistId, Guid? locationId, Guid promptCodeId, string abbreviation,
			bool independentResponse, SessionKind sessionKind, int? duration, bool bmOn, bool bmOff, bool uriOn, bool uriOff, bool noVoid, double timeStampOffset)
		{
			TargetId = targetId;
			TherapistId = therapistId;
			LocationId = locationId;
			PromptCodeId = promptCodeId;
			Abbreviation = abbreviation;
			IndependentResponse = independentResponse;
			SessionKind = sessionKind;
			Duration = duration;
			BmOn = bmOn;
			BmOff = bmOff;
			UriOn = uriOn;
			UriOff = uriOff;
			NoVoid = noVoid;
			TimeStampOffset = timeStampOffset;

			DataId = System.Guid.NewGuid();
			TimeStampUtc = DateTime.UtcNow;
		}

		public void Validate()
		{
			// Returns as soon as any flag is true, so BmOn alone passes, while all five false
			// reaches the throw.
			if (BmOn || BmOff || UriOn || UriOff || NoVoid) return;

			throw new InvalidCommandException("No void was choosen");
		}
	}
}

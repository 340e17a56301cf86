/*
 * Records one accuracy response for a target: therapist, prompt code and its abbreviation,
 * independence, session kind and student case. The constructor stamps the current UTC time and
 * draws a fresh DataId, so each instance stands for one data point.
 */
using System;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordAccuracy : BaseCommand, ICommand
	{
		public Guid DataId { get; private set;}
		public Guid TargetId { get; private set; }
		public Guid TherapistId { get; private set; }
		public Guid? LocationId { get; private set; }
		public Guid PromptCodeId { get; private set; }
		public string Abbreviation { get; private set; }
		public bool IndependentResponse { get; private set; }
		/// <summary>
		/// Unlike most properties here, TimeStampUtc, TimeStampOffset and StudentCaseId have public
		/// setters, so later code can replace the constructor's values.
		/// </summary>
		public DateTime TimeStampUtc { get; set;}
		public double TimeStampOffset { get; set; }
		public SessionKind SessionKind { get; private set; }
		public Guid StudentCaseId { get; set; }
		
		public RecordAccuracy(
			Guid targetId, 
			Guid therapistId, 
			Guid? locationId, 
			Guid promptCodeId, 
			string abbreviation, 
			bool independentResponse, 
			SessionKind sessionKind,
			Guid studentCaseId,
			double timeStampOffset
		)
		{
			TimeStampUtc = DateTime.UtcNow;
			TimeStampOffset = timeStampOffset;

			DataId = System.Guid.NewGuid();
			TargetId = targetId;
			TherapistId = therapistId;
			LocationId = locationId;
			PromptCodeId = promptCodeId;
			Abbreviation = abbreviation;
			IndependentResponse = independentResponse;
			SessionKind = sessionKind;
			StudentCaseId = studentCaseId;
		}

		/// <summary>
		/// LocationId, IndependentResponse and SessionKind go unchecked; Abbreviation goes to
		/// ValidateString while the three ids go to ValidateGuid.
		/// </summary>
		public void Validate()
		{
			ValidateGuid(TargetId);
			ValidateGuid(TherapistId);
			ValidateGuid(PromptCodeId);
			ValidateString(Abbreviation);
		}
	}
}

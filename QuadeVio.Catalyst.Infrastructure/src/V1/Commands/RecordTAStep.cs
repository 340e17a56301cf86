/*
 * Holds the result of one TA step: step id, whether it was correct, an abbreviation and an
 * optional prompt code, with a new DataId per instance; RecordTAData collects these.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordTAStep
	{
		public Guid DataId { get; set; }
		public Guid StepId { get; set; }
		public bool Correct { get; set; }
		public string Abbreviation { get; set; }
		public Guid? PromptCodeId { get; set; }

		public RecordTAStep(
			Guid stepId,
			bool correct,
			string abbreviation,
			Guid? promptCodeId
		)
		{
			StepId = stepId;
			Correct = correct;
			Abbreviation = abbreviation;
			PromptCodeId = promptCodeId;
			DataId = Guid.NewGuid();
		}
	}
}

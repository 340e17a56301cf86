/*
 * Records TA data in two steps. First the Target's RecordTAData is called with the session kind,
 * then each step in the command is saved as its own TAStepData row.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordTADataHandler : BaseCommandHandler<RecordTAData>
	{
		public RecordTADataHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordTAData command)
		{
			var target = Session.Load<Target>(command.TargetId);
			target.RecordTAData(command.SessionKind);
			foreach(var taStep in command.Steps)
			{
				// Abbreviation, correctness, prompt code, DataId and StepId come from the step.
				// Timestamps, location, therapist and target come from the command, and TAId
				// becomes TrialId, so three steps give three rows that share one TrialId.
				var stepData = new TAStepData
				{
					Abbreviation = taStep.Abbreviation,
					Correct = taStep.Correct,
					DataId = taStep.DataId,
					TimeStampUtc = command.TimeStampUtc,
					TimeStampOffset = command.TimeStampOffset,
					PromptCodeId = taStep.PromptCodeId,
					LocationId = command.LocationId,
					StepId = taStep.StepId,
					TargetId = command.TargetId,
					TrialId = command.TAId, 
					TherapistId = command.TherapistId
				};
				Session.Save(stepData);
			}
		}
	}
}

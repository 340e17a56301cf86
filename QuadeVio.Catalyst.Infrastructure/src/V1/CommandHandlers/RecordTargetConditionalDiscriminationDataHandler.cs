/*
 * Records conditional discrimination data in two steps. First the Target's
 * RecordConditionalDiscriminationData is called with the session kind, then each trial response is
 * saved as its own TargetConditionalDiscriminationData row.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
	public class RecordTargetConditionalDiscriminationDataHandler : BaseCommandHandler<RecordConditionalDiscriminationData>
	{
		public RecordTargetConditionalDiscriminationDataHandler(ISession session) : base(session)
		{
		}

		protected override void ExecuteCore(RecordConditionalDiscriminationData command)
		{
			var target = Session.Load<Target>(command.TargetId);
			target.RecordConditionalDiscriminationData(command.SessionKind);
			foreach(var t in command.TrialResponses)
			{
				// Stimulus ids and positions, the probe flag, prompt code and DataId come from the
				// response. TrialId, therapist and timestamps come from the command, and TargetId
				// becomes ParentTargetId, so all rows from one command share a TrialId. No
				// location is set.
				var cdData = new TargetConditionalDiscriminationData
				{
					DataId = t.DataId,
					TrialId = command.TrialId,
					ParentTargetId = command.TargetId,
					SampleStimulusTargetId = t.SampleStimulusTargetId,
					SampleStimulusPosition = t.SampleStimulusPosition,
					SelectedStimulusTargetId = t.SelectedStimulusTargetId,
					SelectedStimulusPosition = t.SelectedStimulusPosition,
					IsProbe = t.IsProbe,
					PromptCodeId = t.PromptCodeId,
					TherapistId = command.TherapistId,
					TimeStampUtc = command.TimeStampUtc,
					TimeStampOffset = command.TimeStampOffset
				};
				Session.Save(cdData);
			}
		}
	}
}

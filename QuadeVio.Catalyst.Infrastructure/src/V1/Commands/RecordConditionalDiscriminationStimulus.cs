/*
 * Describes one response within a conditional discrimination trial: the sample and selected
 * stimulus targets with their positions, whether it was a probe, and the prompt code. Each
 * instance gets its own DataId; the two target ids stay publicly settable while positions, probe
 * flag and prompt code are fixed after construction.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
	public class RecordConditionalDiscriminationStimulus
	{
		public Guid DataId { get; set; }
		public Guid SampleStimulusTargetId { get; set; }
		public int SampleStimulusPosition { get; private set; }
		public Guid SelectedStimulusTargetId { get; set; }
		public int SelectedStimulusPosition { get; private set; }
		public bool IsProbe { get; private set; }
		public Guid PromptCodeId { get; private set; }

		public RecordConditionalDiscriminationStimulus(
			Guid sampleStimulusTargetId,
			int sampleStimulusPosition,
			Guid selectedStimulusTargetId,
			int selectedStimulusPosition,
			bool isProbe,
			Guid promptCodeId
			)
		{
			DataId = Guid.NewGuid();
			SampleStimulusTargetId = sampleStimulusTargetId;
			SampleStimulusPosition = sampleStimulusPosition;
			SelectedStimulusTargetId = selectedStimulusTargetId;
			SelectedStimulusPosition = selectedStimulusPosition;
			IsProbe = isProbe;
			PromptCodeId = promptCodeId;
		}
	}
}

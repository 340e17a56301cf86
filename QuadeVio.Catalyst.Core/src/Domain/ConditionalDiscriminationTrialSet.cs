using QuadeVio.Catalyst.Domain.RawData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuadeVio.Catalyst.Domain
{
	public class ConditionalDiscriminationTrialSet
	{
		private ConditionalDiscriminationTrial StimulusSet { get; set; }
		public IList<Target> SubTargets { get; set; }
		public ConditionalDiscriminationData Results { get; private set; }
		public IList<ConditionalDiscriminationTrial> Probes { get; set; }
		public IList<ConditionalDiscriminationTrial> Trials { get; set; }
		public bool ActiveTrialIsProbe { get; set; }
		public int ActiveTrialIndex { get; set; }
		public int BiasIndex { get; set; }
		public Guid BiasStimulus { get; set; }

		public ConditionalDiscriminationTrialSet() { }
		public ConditionalDiscriminationTrialSet(IList<Target> subTargets)
		{
			SubTargets = subTargets ?? new List<Target>();

			GenerateTrialSet();
			ActiveTrialIndex = 0;

			BiasIndex = -1;
			BiasStimulus = Guid.Empty;
		}

		public void GenerateTrialSet()
		{
			GenerateStimulusSet();
			GenerateProbe();
			GenerateTrials();
		}

		private void GenerateStimulusSet()
		{
			StimulusSet = new ConditionalDiscriminationTrial();
			var random = new Random();

			// Shuffle the order in which we add the stimuli, so the results aren't always in the same order
			foreach (var stimulusIndex in Enumerable.Range(0, SubTargets.Count).OrderBy(x => random.Next()))
			{
				var stim = new ConditionalDiscriminationStimulus(SubTargets[stimulusIndex], false);
				StimulusSet.AddStimulus(stim);
			}
		}


		/// <summary>
		/// Generates a counter-balanced set of trials, one per stimulus, each trial cycled by its position in the set.
		/// The sample stimulus starts at startingIndex and advances by the number of stimuli minus two for each trial.
		///
		/// For an even number of stimuli, half of the trials, counted from startingIndex, are also reversed.
		/// For an odd number of stimuli, no trials are reversed.
		/// </summary>
		/// <param name="isProbe">Whether the trial set is for probes or not.</param>
		/// <param name="startingIndex">The starting index of the trial set.</param>
		/// <returns>A new list of trials</returns>
		private IList<ConditionalDiscriminationTrial> GenerateCounterBalance(bool isProbe, int startingIndex = 0)
		{
			var tempTrials = new List<ConditionalDiscriminationTrial>();
			var numberOfStimuli = SubTargets.Count;
			// Is the number of stimuli even?
			var isStimuliEven = (numberOfStimuli % 2 == 0);
			var sampleStartingIndex = startingIndex;

			// Determine which trial indexes will be reverse trials for this particular set.
			var reverseTrialIndexes = new List<int>();
			if (isStimuliEven)
			{
				for (int i = 0; i < numberOfStimuli / 2; i++)
				{
					reverseTrialIndexes.Add((startingIndex + i) % numberOfStimuli);
				}
			}

			for (int i = 0; i < numberOfStimuli; i++)
			{
				var newTrial = new ConditionalDiscriminationTrial(StimulusSet.Stimuli, isProbe);
				newTrial.CycleTrial(i);
				newTrial.SetSampleStimulus(sampleStartingIndex);
				sampleStartingIndex = (sampleStartingIndex + (numberOfStimuli - 2)) % numberOfStimuli;

				// Check to see if this is a reverse trial index
				// If so, reverse it.
				if (isStimuliEven && reverseTrialIndexes.Contains(i))
				{
					newTrial.ReverseTrial();
				}

				tempTrials.Add(newTrial);
			}
			return tempTrials;
		}

		private void GenerateProbe()
		{
			Probes = GenerateCounterBalance(true);
		}

		private void GenerateTrials()
		{
			Trials = new List<ConditionalDiscriminationTrial>();
			for (int i = 0; i < SubTargets.Count; i++)
			{
				var counterBalancedSet = GenerateCounterBalance(false, 1);
				foreach (var trial in counterBalancedSet)
				{
					Trials.Add(trial);
				}
			}
		}


		public void SetResults(ConditionalDiscriminationData results)
		{
			// Set the results and
			// move all trials with results to the front of the Probes and Trials list respectively.
		Results = results;
			foreach (var response in Results.TrialResponses)
			{
				var sampleId = response.SampleStimulusTargetId;
				if (response.IsProbe)
				{
					var probeTrial = Probes.Where(x => x.SampleStimulus.StimulusItem.TargetId == sampleId).FirstOrDefault();
					Probes.Remove(probeTrial);
					Probes.Insert(0, probeTrial);
				}
				else
				{
					var trial = Trials.Where(x => x.SampleStimulus.StimulusItem.TargetId == sampleId && x.SampleIndex == response.SampleStimulusPosition).FirstOrDefault();
					Trials.Remove(trial);
					Trials.Insert(0, trial);
				}
			}
		}

		public ConditionalDiscriminationTrial GetActiveTrial()
		{
			ConditionalDiscriminationTrial trial = null;
			if (ActiveTrialIsProbe && Probes.Count > ActiveTrialIndex)
			{
				trial = Probes[ActiveTrialIndex];
			}
			else if (!ActiveTrialIsProbe && Trials.Count > ActiveTrialIndex)
			{
				trial = Trials[ActiveTrialIndex];
			}
			return trial;
		}

		private bool IsTrialTested(ConditionalDiscriminationTrial trial)
		{
			var isTested = false;
			if (trial.IsProbe)
			{
				var testedTrial = Results.TrialResponses.Where(x => x.IsProbe && x.SampleStimulusTargetId == trial.SampleStimulus.StimulusItem.TargetId
				&& x.SelectedStimulusTargetId == trial.SampleStimulus.StimulusItem.TargetId).FirstOrDefault();
				if (testedTrial != null)
				{
					isTested = true;
				}
			}
			else
			{
				var testedTrial = Results.TrialResponses.Where(x => !x.IsProbe
				&& x.SampleStimulusTargetId == trial.SampleStimulus.StimulusItem.TargetId
				&& x.SampleStimulusPosition == trial.SampleIndex
				&& x.SelectedStimulusTargetId == trial.SampleStimulus.StimulusItem.TargetId
				&& x.SelectedStimulusPosition == trial.SampleIndex
				// The additional condition here is because with matching to sample (and other response types)
				// there are two instances of the sample stimulus. One set is in the top left corner, which is
				// purely aesthetic, and the other as the start point for the tap to respond trial. When all of 
				// our conditions come true except for this part, we are mistakenly marking the stimulus as 'tested',
				// when in fact it hasn't. This condition ensures that doesn't happen.
				&& x.SampleStimulusTargetId != Trials[ActiveTrialIndex].SampleStimulus.StimulusItem.TargetId
				).FirstOrDefault();
				if (testedTrial != null)
				{
					isTested = true;
				}
			}
			return isTested;
		}

		private ConditionalDiscriminationTrial GetNextTrial()
		{
			ActiveTrialIndex++;

			var nextTrial = GetActiveTrial();

			if (nextTrial == null && ActiveTrialIsProbe)
			{
				ActiveTrialIndex = 0;
				ActiveTrialIsProbe = false;
				nextTrial = GetActiveTrial();
			}

			return nextTrial;
		}

		/// <summary>
		/// Gets the first untested trial. If no untested trial exists, it will return null.
		/// </summary>
		/// <returns></returns>
		public ConditionalDiscriminationTrial GetFirstUntestedTrial()
		{
			var trial = GetActiveTrial();
			while (trial != null)
			{
				if (IsTrialTested(trial))
				{
					trial = GetNextTrial();
					continue;
				}

				return trial;
			}

			return trial;
		}

		public ConditionalDiscriminationTrial GetNextAvailableTrial()
		{
			var nextTrial = GetNextTrial();

			while (nextTrial != null && IsTrialTested(nextTrial))
			{
				nextTrial = GetNextTrial();
			}

			if (nextTrial != null && !nextTrial.IsProbe)
			{
				nextTrial = Trials[ActiveTrialIndex];
				if (ActiveTrialIndex < Trials.Count - 1)
				{
					if (BiasIndex == nextTrial.SampleIndex || BiasStimulus == nextTrial.SampleStimulus.StimulusItem.TargetId)
					{
						// Switcheroo
						var nextSet = Trials[ActiveTrialIndex];
						Trials[ActiveTrialIndex] = Trials[ActiveTrialIndex + 1];
						Trials[ActiveTrialIndex + 1] = nextSet;

						nextTrial = Trials[ActiveTrialIndex];
						BiasIndex = -1;
						BiasStimulus = Guid.Empty;
					}
				}
			}

			while (nextTrial != null && IsTrialTested(nextTrial))
			{
				nextTrial = GetNextTrial();
			}

			return nextTrial;
		}

		public override string ToString()
		{
			var stringBuilder = new StringBuilder();
			stringBuilder.Append("\n");
			var index = 0;
			foreach (var trial in Probes)
			{
				stringBuilder.Append(index++);
				stringBuilder.Append(" - ");
				stringBuilder.Append(trial.ToString());
				stringBuilder.Append("\n");
			}

			index = 0;
			foreach (var trial in Trials)
			{
				stringBuilder.Append(index++);
				stringBuilder.Append(" - ");
				stringBuilder.Append(trial.ToString());
				stringBuilder.Append("\n");
			}

			return stringBuilder.ToString();
		}

		private bool IsTrialSetCounterBalanced()
		{
			var isCounterBalanced = true;

			// 1) Verify there are no duplicate stimuli in the Stimulus set.
			isCounterBalanced = IsStimulusSetValid();
			if (isCounterBalanced)
			{
				isCounterBalanced = IsProbeSetValid();
			}
			if (isCounterBalanced)
			{
				isCounterBalanced = IsTrialSetValid();
			}

			return isCounterBalanced;
		}

		private bool IsStimulusSetValid()
		{
			var expectedCount = StimulusSet.Stimuli.Count;
			return StimulusSet.Stimuli.Distinct().Count() == expectedCount;
		}

		private bool IsProbeSetValid()
		{
			var expectedCount = StimulusSet.Stimuli.Count;
			var distinctStimuli = new HashSet<ConditionalDiscriminationStimulus>();
			var distinctIndexes = new HashSet<int>();

			foreach (var probe in Probes)
			{
				distinctStimuli.Add(probe.SampleStimulus);
				distinctIndexes.Add(probe.SampleIndex);
			}

			return distinctStimuli.Count == expectedCount && distinctIndexes.Count == expectedCount;
		}

		private bool IsTrialSetValid()
		{
			var isCounterBalanced = true;

			var expectedCount = StimulusSet.Stimuli.Count;
			var distinctIndexesPerStimulus = new Dictionary<Guid, HashSet<int>>();
			var distinctStimuliPerSampleIndex = new Dictionary<int, HashSet<Guid>>();

			foreach (var trial in Trials)
			{
				var stimulus = trial.SampleStimulus.StimulusItem.TargetId;
				if (!distinctIndexesPerStimulus.ContainsKey(stimulus))
				{
					distinctIndexesPerStimulus.Add(stimulus, new HashSet<int>());
				}
				distinctIndexesPerStimulus[stimulus].Add(trial.SampleIndex);

				if (!distinctStimuliPerSampleIndex.ContainsKey(trial.SampleIndex))
				{
					distinctStimuliPerSampleIndex.Add(trial.SampleIndex, new HashSet<Guid>());
				}
				distinctStimuliPerSampleIndex[trial.SampleIndex].Add(stimulus);
			}

			isCounterBalanced = distinctIndexesPerStimulus.Keys.Count == expectedCount
								&& distinctStimuliPerSampleIndex.Keys.Count == expectedCount;

			if (isCounterBalanced)
			{
				foreach (var stimulus in distinctIndexesPerStimulus.Keys)
				{
					isCounterBalanced = isCounterBalanced && (distinctIndexesPerStimulus[stimulus].Count == expectedCount);
				}
			}

			if (isCounterBalanced)
			{
				foreach (var sampleIndex in distinctStimuliPerSampleIndex.Keys)
				{
					isCounterBalanced = isCounterBalanced && (distinctStimuliPerSampleIndex[sampleIndex].Count == expectedCount);
				}
			}

			return isCounterBalanced;
		}
	}
}

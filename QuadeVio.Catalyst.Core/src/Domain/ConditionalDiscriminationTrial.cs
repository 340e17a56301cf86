/*
 * Holds the ordered stimuli of one conditional discrimination trial and tracks which position
 * holds the sample. SampleIndex must move with every reorder, so CycleTrial and ReverseTrial
 * recompute it as they shift the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQLite;
namespace QuadeVio.Catalyst.Domain
{
    public class ConditionalDiscriminationTrial
    {
        public IList<ConditionalDiscriminationStimulus> Stimuli { get; set; }
        public bool IsProbe { get; set; }
        public int SampleIndex { get; private set; }
        /// <summary>
        /// Reads the stimulus at SampleIndex, which defaults to 0. It throws on an empty list.
        /// </summary>
        public ConditionalDiscriminationStimulus SampleStimulus => this.Stimuli[this.SampleIndex];

        public ConditionalDiscriminationTrial()
        {
            this.Stimuli = new List<ConditionalDiscriminationStimulus>();
            this.IsProbe = false;
        }

        /// <summary>
        /// Copies each stimulus into a new object, so later sample changes here do not alter the
        /// caller's stimuli.
        /// </summary>
        public ConditionalDiscriminationTrial(IList<ConditionalDiscriminationStimulus> stimuli, bool isProbe)
        {
            this.Stimuli = new List<ConditionalDiscriminationStimulus>();
            foreach (var stim in stimuli)
            {
                this.Stimuli.Add(new ConditionalDiscriminationStimulus(stim.StimulusItem, stim.IsSample));

                // With several samples flagged, the last one wins. With none, SampleIndex stays 0.
                if (stim.IsSample) { this.SampleIndex = this.Stimuli.Count - 1; }
            }
            this.IsProbe = isProbe;
        }

        /// <summary>
        /// Appends without touching SampleIndex or any IsSample flag.
        /// </summary>
        public void AddStimulus(ConditionalDiscriminationStimulus stimulus)
        {
            this.Stimuli.Add(stimulus);
        }

        public void SetSampleStimulus(int sampleIndex)
        {
            // Clears every existing sample flag first, so at most one stimulus is flagged
            // afterwards.
            foreach (var stim in this.Stimuli.Where(x => x.IsSample))
            {
                stim.IsSample = false;
            }

            // An index past the end leaves no stimulus flagged and SampleIndex unchanged.
            if (this.Stimuli.Count <= sampleIndex) { return; }

            this.Stimuli[sampleIndex].IsSample = true;
            this.SampleIndex = sampleIndex;
        }

        /// <summary>
        /// Rotates the list one step left by moving the first stimulus to the end. With 3 stimuli,
        /// a sample at 0 moves to 2 and a sample at 2 moves to 1.
        /// </summary>
        public void CycleTrial()
        {
            if (this.Stimuli.Count > 0)
            {
                ConditionalDiscriminationStimulus temp = this.Stimuli[0];
                this.Stimuli.RemoveAt(0);
                this.Stimuli.Add(temp);
                this.SampleIndex = (this.SampleIndex > 0) ? (this.SampleIndex - 1) : (this.Stimuli.Count - 1);
            }
        }

        public void CycleTrial(int times)
        {
            for (int i = 0; i < times; i++) { this.CycleTrial(); }
        }

        public void ReverseTrial()
        {
            // Reverses the order and mirrors the index. With 4 stimuli, a sample at 1 becomes 4 -
            // 1 - 1 = 2.
            this.Stimuli = this.Stimuli.Reverse().ToList();
            this.SampleIndex = this.Stimuli.Count - 1 - this.SampleIndex;
        }

        /// <summary>
        /// Joins the stimuli with commas and appends " - Probe" for probe trials, such as "A: True,
        /// B: False - Probe".
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            foreach (var stim in this.Stimuli)
            {
                if (result.Length > 0) { result.Append(", "); }
                result.Append(stim.ToString());
            }
            if (this.IsProbe) { result.Append(" - Probe"); }
            return result.ToString();
        }
    }
}

/*
 * Stores one recorded trial as a Realm object. It records which stimulus was the sample and which
 * was selected, each by target id and by position, along with probe status, prompt, therapist and
 * a time offset.
 */
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class TargetConditionalDescriminationData : RealmObject
    {
        public TargetConditionalDescriminationData()
        {
        }
                
        [PrimaryKey]
        public string DataId { get; set; }

        /// <summary>
        /// Indexed so that queries filtering records by TrialId can use the index instead of
        /// scanning every record.
        /// </summary>
        [Indexed]
        public string TrialId { get; set; }

        public Target ParentTarget { get; set; }

        public string SampleStimulusTargetId { get; set; }
        public int  SampleStimulusPosition { get; set; }

        public string SelectedStimulusTargetId { get; set; }
        public int SelectedStimulusPosition { get; set; }

        public bool IsProbe { get; set; }

        public PromptCode PromptCode { get; set; }

        /// <summary>
        /// Therapist who recorded the trial
        /// </summary>
        public User Therapist { get; set; }

        public double TimeStampOffset { get; set; }

    }
}

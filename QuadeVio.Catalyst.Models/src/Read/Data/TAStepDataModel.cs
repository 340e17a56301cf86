/*
 * Holds one step result: step, target and optional trial, therapist, location and prompt-code ids,
 * a correct flag and an abbreviation. The timestamp setter stores Local values as UTC.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read.Data
{
    public class TAStepDataModel
    {
        private DateTime _timestamp;
        public Guid DataId { get; set; }
        public Guid StepId { get; set; }
        public Guid TargetId { get; set; }
        public bool Correct { get; set; }
        public Guid? TherapistId { get; set; }
        public Guid? LocationId { get; set; }
        public Guid? PromptCodeId { get; set; }
        public string Abbreviation { get; set; }

        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
                // Utc and Unspecified values pass through untouched. Until the setter runs, the
                // getter returns default(DateTime).
                if (value.Kind == DateTimeKind.Local)
                {
                    value = value.ToUniversalTime();
                }
                _timestamp = value;
            }
        }

        public double TimeStampOffset { get; set; }

        public Guid? TrialId { get; set; }
    }
}

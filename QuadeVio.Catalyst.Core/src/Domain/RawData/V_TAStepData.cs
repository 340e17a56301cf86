/*
 * Carries a TAStepData result together with a Name, a DisplayOrder, a FirstName and a LastName,
 * and has no primary key attribute. Its timestamp follows the same UTC rules and offset arithmetic
 * as TAStepData.
 */
namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;
    using Newtonsoft.Json;
    using SQLite;

    public class V_TAStepData : Entity<V_TAStepData>
    {
        DateTime _timestamp;
        public Guid DataId { get; set; }

        public bool Correct { get; set; }

        public string Name { get; set; }

        public int DisplayOrder { get; set; }

        public string Abbreviation { get; set; }
        
        public Guid? TrialId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public Guid? TherapistId { get; set; }

        public Guid? PromptCodeId { get; set; }

        public DateTime TimeStampUtc
        {
            get {
                return _timestamp;
            }
            set
            {
                // Local values are converted to UTC; Utc and Unspecified values are stored
                // unchanged.
                if (value.Kind == DateTimeKind.Local)
                    value = value.ToUniversalTime();
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }

        /// <summary>
        /// This is the actual date of the client.
        /// </summary>
        [Ignore]
        public DateTime LocalTime
        {
            // For example, 23:30 UTC with offset 60 rolls over to 00:30 the next day.
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }
    }
}

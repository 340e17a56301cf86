/*
 * Holds a duration record for a target, stored as whole seconds in an int. It also carries
 * therapist, session kind and optional location, and converts a Local timestamp to UTC.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read.Data
{
    public class TargetDurationDataModel
    {
        private DateTime _timestamp;

        public Guid TargetDataId { get; set; }
        public Guid TargetId { get; set; }
        public Guid TherapistId { get; set; }
        public DateTime TimeStampUtc
        {
            get
            {
                return _timestamp;
            }
            set
            {
                if (value.Kind == DateTimeKind.Local)
                {
                    value = value.ToUniversalTime();
                }
                _timestamp = value;
            }
        }
        public double TimeStampOffset { get; set; }
        public int SessionKind { get; set; }
        /// <summary>
        /// Whole seconds only, so fractions of a second cannot be stored here.
        /// </summary>
        public int DurationInSeconds { get; set; }
        public Guid? LocationId { get; set; }

        public TargetDurationDataModel()
        {
        }
    }
}

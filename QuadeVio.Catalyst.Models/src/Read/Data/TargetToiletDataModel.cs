/*
 * Holds a toileting record for a target: five separate event flags, an optional duration, a prompt
 * code id with its abbreviation, ids, the session kind and a timestamp converted to UTC from
 * Local.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read.Data
{
    public class TargetToiletDataModel
    {
        private DateTime _timestamp;

        public Guid TargetDataId { get; set; }
        public Guid TargetId { get; set; }
        public Guid TherapistId { get; set; }
        public Guid PromptCodeId { get; set; }
        public string Abbreviation { get; set; }
        public int SessionKind { get; set; }
        /// <summary>
        /// The five flags are independent bools. Nothing in this class stops combinations such as
        /// BmOn and NoVoid both being true.
        /// </summary>
        public bool BmOn { get; set; }
        public bool BmOff { get; set; }
        public bool UriOn { get; set; }
        public bool UriOff { get; set; }
        public bool NoVoid { get; set; }
        public int? Duration { get; set; }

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
        public Guid? LocationId { get; set; }

        public TargetToiletDataModel()
        {
        }
    }
}

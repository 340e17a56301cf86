using QuadeVio.Catalyst.Attributes;
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
	public class Note : Entity<Note>
    {
		[PrimaryKey]
		public Guid NoteId { get; set; }

        [Indexed]
        public Guid StudentCaseId { get; set; }

        private DateTime _timestamp;

        public DateTime TimeStampUtc
        {
            get { return _timestamp; }
            set
            {
                if (value.Kind == DateTimeKind.Local)
                {
                    value = value.ToUniversalTime();
                }

                _timestamp = value;
            }
        }

        /// <summary>
        /// This is to fix a 1.13 - 1.14 error that occurred where the timestamps weren't in UTC
        /// </summary>
        [Obsolete("This is no longer used, but still required for legacy devices to sync")]
        public DateTime Date { get; set; }

        /// <summary>
        /// The number of minutes this note timestamp is offset from UTC
        /// </summary>
        public double TimeStampOffset{get; set;}


        [Ignore]
        public DateTime LocalTime
        {
            get { return TimeStampUtc.AddMinutes(TimeStampOffset); }
        }

        public string Title { get; set; }
		public string Body { get; set; }
        public Guid TherapistId { get; set; }
        public string TherapistName { get; set; }

        [DontOverwriteFromServer]
        public bool IsDraft { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }
    }
}

/*
 * Records a session's observe and record intervals and its optional start and stop times in Realm,
 * keyed by the session id string built from a Guid.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class PartialIntervalSession : RealmObject
	{
		public PartialIntervalSession(Guid sessionId, Guid studentCaseId, int observeInterval, int recordInterval, DateTimeOffset? startTime, DateTimeOffset? stopTime)
		{
			SessionId = sessionId.ToString();
			StudentCaseId = studentCaseId.ToString();
			ObserveInterval = observeInterval;
			RecordInterval = recordInterval;
			// Both times are nullable and copied unchanged, so either one can be saved as null.
			StartTime = startTime;
			StopTime = stopTime;
		}

        public PartialIntervalSession()
		{
		}

		[PrimaryKey]
		public string SessionId { get; set; }
		public string StudentCaseId { get; set; }
		public Student Student { get; set; }
		public int ObserveInterval { get; set; }
		public int RecordInterval { get; set; }
		public DateTimeOffset? StartTime { get; set; }
		public DateTimeOffset? StopTime { get; set; }
	}
}

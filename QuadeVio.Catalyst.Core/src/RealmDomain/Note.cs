/*
 * Stores a note in Realm, keyed by its id string, with draft and deleted flags. The full
 * constructor builds a finished note with IsDraft false, and SetDraft or UpdateDraft later switch
 * it to a draft. The ignored Guid properties parse the stored strings back into Guids.
 */
using System;
using Realms;

namespace QuadeVio.Catalyst.RealmDomain
{
    public class Note : RealmObject
	{
        public  Note(Guid noteId, Guid studentCaseId, DateTimeOffset timestampUTC, double timeStampOffset, string title, string body, Guid portalUserId, string therapistName, bool isDeleted)
		{
			NoteId = noteId.ToString();
			StudentCaseId = studentCaseId.ToString();
			TimestampUTC = timestampUTC;
			TimeStampOffset = timeStampOffset;
			Title = title;
			Body = body;
			TherapistId = portalUserId.ToString();
			TherapistName = therapistName;
			IsDeleted = isDeleted;
			IsDraft = false;
		}

        public Note()
		{

		}

		[PrimaryKey]
		public string NoteId { get; protected internal set; }
		public string StudentCaseId { get; protected internal set; }
		public Student Student { get; protected internal set; }
		public DateTimeOffset TimestampUTC { get; protected internal set; }
		public double TimeStampOffset { get; protected internal set; }
		public string Title { get; protected internal set; }
		public string Body { get; protected internal set; }
		public string TherapistId { get; protected internal set; }
        public string TherapistName { get; protected internal set; }
        public User Therapist { get; protected internal set; }
        [Indexed]
		public bool IsDraft { get; protected internal set; }
        [Indexed]
		public bool IsDeleted { get; protected internal set; }

		[Ignored]
		public Guid TherapistIdGuid { get { return Guid.Parse(TherapistId); } }
		[Ignored]
		public Guid StudentCaseIdGuid { get { return Guid.Parse(StudentCaseId); } }
		[Ignored]
		public Guid NoteIdGuid { get { return Guid.Parse(NoteId); } }

        public void SetDraft()
		{
			IsDraft = true;
		}

		/// <summary>
		/// On a managed object, this must run inside a Realm write transaction. It also resets
		/// TimestampUTC to the current UTC time.
		/// </summary>
		public void UpdateDraft(string title, string body, double offset)
		{
			Title = title;
			Body = body;
			IsDraft = true;
			TimeStampOffset = offset;
			TimestampUTC = DateTimeOffset.UtcNow;
		}
	}
}

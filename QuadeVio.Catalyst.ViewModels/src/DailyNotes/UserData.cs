using System;

namespace QuadeVio.Catalyst.ViewModels.DailyNotes
{
    /// <summary>
    /// Whose notes are shown (the student) and who writes them (the therapist signed in).
    /// </summary>
    public class UserData
    {
        public Guid StudentCaseId { get; set; }

        public Guid TherapistId { get; set; }

        public string TherapistName { get; set; }
    }
}

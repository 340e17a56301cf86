/*
 * One entry in the SOAP note list, either a saved response or a draft, told apart by IsDraft and
 * DraftId, with its answers.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class SoapNoteListViewModel : BaseViewModel
    {
        public Guid SoapNoteResponseId { get; set; }
        public Guid SoapNoteTemplateId { get; set; }
        public Guid FormId { get; set; }
        public bool IsDraft { get; set; }
        public Guid FormResponseId { get; set; }
        public Guid PortalUserId { get; set; }
        public Guid? DraftId { get; set; }
        public string TherapistName { get; set; }
        public DateTime ResponseTimestampUTC { get; set; }
        public DateTime? LastUpdatedDate { get; set; }
        public bool WasEnteredOnPortal { get; set; }
        /// <summary>
        /// Answers starts empty, so a note built without answers has no null list.
        /// </summary>
        public List<SoapNoteAnswerViewModel> Answers = new List<SoapNoteAnswerViewModel>();

        /// <summary>
        /// Replaces Answers with the given list instead of appending, so the model holds the
        /// caller's list itself.
        /// </summary>
        public void AddAnswers(List<SoapNoteAnswerViewModel> answers)
        {
            Answers = answers;
        }

        public DateTime? StartTimeUtc { get; set; }
        public DateTime? EndTimeUtc { get; set; }
    }
}

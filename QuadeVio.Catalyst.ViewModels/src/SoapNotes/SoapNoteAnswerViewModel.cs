/*
 * Holds one answer to a SOAP note form entry and whether its date passed the range check.
 */
using System;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class SoapNoteAnswerViewModel : BaseViewModel
    {
        public Guid FormResponseAnswerId { get; set; }
        public Guid FormResponseId { get; set; }
        public Guid FormEntryId { get; set; }
        public string Answer { get; set; }
        public bool IsValidDateRange { get; set; }
    }
}

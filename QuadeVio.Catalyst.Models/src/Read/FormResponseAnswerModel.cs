/*
 * One answer in a form response, tied to its form entry and stamped in UTC.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class FormResponseAnswerModel
    {
        public Guid FormResponseAnswerId { get; set; }
        public Guid FormResponseId { get; set; }
        public Guid FormEntryId { get; set; }
        public string Answer { get; set; }
        public DateTime ResponseTimeStampUtc { get; set; }
    }
}

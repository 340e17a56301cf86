/*
 * A form response's id, its optional UTC timestamp and whether it was entered on the portal.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class FormResponseModel
    {
        public Guid FormResponseId { get; set; }
        public DateTime? ResponseTimeStampUtc { get; set; }
        public bool WasEnteredOnPortal { get; set; }
    }
}

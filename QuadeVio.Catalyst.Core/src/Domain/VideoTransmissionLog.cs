using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    /// <summary>
    /// Represents an Event that happened during video transmission and its status / state
    /// </summary>
    public class VideoTransmissionLog
    {
        public int Id { get; set; }
        [IndexedAttribute]
        public string FileName { get; set; }
        public DateTime TimeStampUTC { get; set; }
        public Guid? PortalUserId { get; set; }
        public Guid? StudentCaseId { get; set; }
        public Guid? OrganizationId { get; set; }
        public int? Status { get; set; }
        public string Title { get; set; }
        public string ErrorDescription { get; set; }
    }
}

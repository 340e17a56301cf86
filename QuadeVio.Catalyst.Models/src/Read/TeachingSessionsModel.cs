/*
 * Holds a teaching session's user, student case, UTC start, optional UTC end, last update time and
 * deletion flag. EndDateTimeUTC can be null, but the start cannot.
 */
using System;

namespace QuadeVio.Catalyst.Models.Read
{
    public class TeachingSessionsModel
    {
        public Guid TeachingSessionId { get; set; }
        public Guid PortalUserId { get; set; }
        public Guid StudentCaseId { get; set; }
        public DateTime DateLastUpdated { get; set; }
        public DateTime StartDateTimeUTC { get; set; }
        public DateTime? EndDateTimeUTC { get; set; }
        public bool IsDeleted { get; set; }

        public TeachingSessionsModel()
        {
        }
    }
}

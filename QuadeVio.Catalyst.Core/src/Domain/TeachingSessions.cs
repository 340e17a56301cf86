using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    /// <summary>
    ///     Teaching Sessions are stored locally on the device only. They allow us to break up data
    ///     into sessions that are reported on in the portal lessons view
    /// </summary>
    public class TeachingSessions : Entity<TeachingSessions>
    {
        [PrimaryKeyAttribute]
        public Guid TeachingSessionId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid PortalUserId { get; set; }
        public DateTime StartDateTimeUTC { get; set; }
        public DateTime? EndDateTimeUTC { get; set; }
        public bool IsDeleted { get; set; }
    }
}

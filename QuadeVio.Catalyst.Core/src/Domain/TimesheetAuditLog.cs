using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    /// <summary>
    /// Tracks when changes are made to particular student's timesheets. This
    /// information is used in the portal so that a users time doesn't get reset
    /// if a timesheet doesn't really change
    /// </summary>
    public class TimesheetAuditLog : Entity<TimesheetAuditLog>
    {
        [PrimaryKeyAttribute]
        public Guid AuditTimesheetId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid PortalUserId { get; set; }
        public string Action { get; set; }
        public DateTime TimeOfActionUtc { get; set; }
    }
}

/*
 * Command recording an action that a portal user took on a student case's timesheet. The
 * constructor creates a new id and takes the current UTC time itself.
 */
using System;
namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class AddTimesheetAuditLog : BaseCommand, ICommand
    {
        public Guid AuditTimesheetId { get; set; }
        public Guid StudentCaseId { get; set; }
        public Guid PortalUserId { get; set; }
        public string Action { get; set; }
        public DateTime TimeOfActionUtc { get; set; }

        public AddTimesheetAuditLog(Guid StudentCaseId, Guid PortalUserId, string Action)
        {
            AuditTimesheetId = Guid.NewGuid();
            // The parameters share the property names, so this. is needed to assign the properties
            // rather than the parameters themselves.
            this.StudentCaseId = StudentCaseId;
            this.PortalUserId = PortalUserId;
            this.Action = Action;
            this.TimeOfActionUtc = DateTime.UtcNow;
        }

        public void Validate()
        {

        }
    }
}

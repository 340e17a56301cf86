/*
 * Records one timesheet audit entry, holding the student case, the portal user, the action and its
 * UTC time, by saving a new TimesheetAuditLog built from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class AddTimesheetAuditLogHandler : BaseCommandHandler<AddTimesheetAuditLog>
    {
        public AddTimesheetAuditLogHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(AddTimesheetAuditLog cmd)
        {
            // Always builds a new record, without first looking up an existing one as the note
            // handlers do.
            Session.Save(new TimesheetAuditLog
            {
                AuditTimesheetId = cmd.AuditTimesheetId,
                StudentCaseId = cmd.StudentCaseId,
                PortalUserId = cmd.PortalUserId,
                Action = cmd.Action,
                TimeOfActionUtc = cmd.TimeOfActionUtc
            });
        }
    }
}

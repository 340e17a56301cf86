/*
 * UI hook that submits a timesheet audit entry, passed in as an AddTimesheetAuditLog command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public interface ITimesheetAuditLogStrategy
    {
        void SubmitAuditTimesheet(AddTimesheetAuditLog command);
    }
}

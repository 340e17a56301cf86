/*
 * Adds a timesheet audit command to the command log, tagged with the portal user and organization
 * ids of the current TeachingService user, read on each call.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public class TimesheetAuditLogStrategy : ITimesheetAuditLogStrategy
    {
        public void SubmitAuditTimesheet(AddTimesheetAuditLog command)
        {
            CommandLogService.Instance.AddToCommandLog(command, TeachingService.Instance.User.PortalUserId, TeachingService.Instance.User.OrganizationId);
        }
    }
}

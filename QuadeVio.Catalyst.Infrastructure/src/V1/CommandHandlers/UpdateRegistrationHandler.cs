/*
 * Records a sync: it updates the first registration found and, when the command names an existing
 * student case, that student's last sync date.
 */
using System;
using System.Linq;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class UpdateRegistrationHandler : BaseCommandHandler<UpdateRegistration>
    {
        public UpdateRegistrationHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(UpdateRegistration cmd)
        {
            
            // Only the first Registration returned is updated, and when none exists the block is
            // skipped. LastSyncAttempt takes the local DateTime.Now rather than a value from the
            // command.
            var registration = Session.GetAll<Domain.Registration>().FirstOrDefault();

            if(registration != null)
            {
                registration.LastSyncDate = cmd.LastSyncDate;
                registration.LatestVersion = cmd.CurrentVersion;
                registration.LastSyncAttempt = DateTime.Now;
            }

            // A null StudentCaseId skips the whole block. The Any check runs before Load, so Load
            // is reached only for an id that GetAll actually returns.
            if (cmd.StudentCaseId.HasValue && Session.GetAll<Domain.Student>().Where(x => x.StudentCaseId == cmd.StudentCaseId).Any())
            {
                var student = Session.Load<Domain.Student>(cmd.StudentCaseId);
                student.LastSyncDate = cmd.LastSyncDate;
            }

        }
    }
}

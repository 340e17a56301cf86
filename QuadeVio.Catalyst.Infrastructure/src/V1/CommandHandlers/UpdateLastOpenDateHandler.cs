/*
 * Records when a student was last opened by loading the Student and setting LastOpenDate to the
 * current UTC time.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class UpdateLastOpenDateHandler : BaseCommandHandler<UpdateLastOpenDate>
    {
        public UpdateLastOpenDateHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(UpdateLastOpenDate cmd)
        {
            var student = Session.Load<Student>(cmd.StudentId);
            // The time comes from the device clock when the command is handled, not from the
            // command.
            student.LastOpenDate = DateTime.UtcNow;
        }
    }
}

/*
 * Starts a student's rate timer by loading the Student and setting its start to now and its end to
 * the command's EndTime.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class StartBxTimerHandler : BaseCommandHandler<StartBxTimer>
    {
        public StartBxTimerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(StartBxTimer cmd)
        {
            var student = Session.Load<Student>(cmd.StudentId);
            // The start is local time from DateTime.Now; the end is taken as given.
            student.RateTimerStartTime = DateTime.Now;
            student.RateTimerEndTime = cmd.EndTime;
        }
    }
}

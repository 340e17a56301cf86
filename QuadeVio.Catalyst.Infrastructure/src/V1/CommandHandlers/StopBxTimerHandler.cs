/*
 * Stops a student's rate timer by loading the Student and setting its end time from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class StopBxTimerHandler : BaseCommandHandler<StopBxTimer>
    {
        public StopBxTimerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(StopBxTimer cmd)
        {
            var student = Session.Load<Student>(cmd.StudentId);
            // The start time set by StartBxTimerHandler is left as it is.
            student.RateTimerEndTime = cmd.EndTime;
        }
    }
}

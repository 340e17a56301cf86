/*
 * Clears a student's behaviour rate timer by loading the student and setting both its rate timer
 * start and end times to null.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class ClearBxTimerHandler : BaseCommandHandler<ClearBxTimer>
    {
        public ClearBxTimerHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(ClearBxTimer cmd)
        {
            var student = Session.Load<Student>(cmd.StudentId);
            // Both times are cleared together, so the timer reads as never started.
            student.RateTimerStartTime = null;
            student.RateTimerEndTime = null;
        }
    }
}

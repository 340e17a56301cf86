/*
 * Stops the Bx timer for a student, with an optional EndTime that may be null; ShouldSendToServer
 * is set false and Validate never rejects.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class StopBxTimer : BaseCommand, ICommand
    {
        public Guid StudentId { get; set; }
        public DateTime? EndTime { get; set; }

        public StopBxTimer(Guid studentId, DateTime? endTime)
        {
            StudentId = studentId;
            EndTime = endTime;
            ShouldSendToServer = false;
        }

        public void Validate()
        {

        }
    }
}

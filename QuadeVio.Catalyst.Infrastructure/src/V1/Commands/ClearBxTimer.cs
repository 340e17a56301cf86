/*
 * Names the student whose Bx timer is to be cleared; the constructor sets ShouldSendToServer false
 * and Validate accepts any id, even Guid.Empty.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class ClearBxTimer : BaseCommand, ICommand
    {
        public Guid StudentId { get; set; }

        public ClearBxTimer(Guid studentId)
        {
            StudentId = studentId;
            ShouldSendToServer = false;
        }

        public void Validate()
        {

        }
    }
}

/*
 * Carries a student id for updating a last-open date; the date itself is not stored,
 * ShouldSendToServer is false and Validate is empty.
 */
using System;
using QuadeVio.Catalyst.Shared;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands {
    public class UpdateLastOpenDate : BaseCommand, ICommand
    {
        public UpdateLastOpenDate(Guid studentId)
        {
            StudentId = studentId;
            ShouldSendToServer = false;
        }

        public Guid StudentId { get; set; }

        public void Validate()
        {
        }
    }
}

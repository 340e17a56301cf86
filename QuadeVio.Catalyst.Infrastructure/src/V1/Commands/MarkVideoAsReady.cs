/*
 * Holds one file id, marked not to be sent to the server, with no validation.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class MarkVideoAsReady : BaseCommand, ICommand
    {
        public Guid FileId { get; private set; }

        public MarkVideoAsReady(Guid fileId)
        {
            FileId = fileId;
            ShouldSendToServer = false;
        }

        public void Validate()
        {
        }
    }
}

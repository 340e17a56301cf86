/*
 * Holds the id of a document to delete and clears the flag through the property, which has the
 * same effect as assigning the field, so the command is not sent.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class DeleteDocument : BaseCommand, ICommand
    {
        public Guid DocumentId { get; private set; }
        public DeleteDocument(Guid documentId)
        {
            DocumentId = documentId;
            this.ShouldSendToServer = false;
        }
        public void Validate()
        {
        }
    }
}

/*
 * Carries a document id and sets the send flag false through the property, so the command is
 * marked not to be sent; no field is validated.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class MarkDocumentAsDownloaded : BaseCommand, ICommand
    {
        public Guid DocumentId { get; private set; }
        public MarkDocumentAsDownloaded(Guid documentId)
        {
            DocumentId = documentId;
            this.ShouldSendToServer = false;
        }
        public void Validate()
        {
        }
    }
}

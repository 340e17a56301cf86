/*
 * Loads the Domain.Document named by the command and sets its LatestVersionDownloaded flag. No
 * Save is called here, so whether the change is stored is left to the session.
 */
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;


namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class MarkDocumentAsDownloadedHandler: BaseCommandHandler<MarkDocumentAsDownloaded>
    {
        public MarkDocumentAsDownloadedHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(MarkDocumentAsDownloaded cmd)
        {
            // As in the delete handler, the load and the flag change are wrapped together in
            // Exceptions.IgnoreException.
            Exceptions.IgnoreException(() =>
            {
                var document = Session.Load<Domain.Document>(cmd.DocumentId);
                document.LatestVersionDownloaded = true;
            });
        }
    }
}

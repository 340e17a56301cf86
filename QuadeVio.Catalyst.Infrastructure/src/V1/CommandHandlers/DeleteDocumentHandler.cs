/*
 * Deletes the Domain.Document whose id comes in a DeleteDocument command, loading it through the
 * ISession passed to the base handler and then removing it.
 */
using QuadeVio.Catalyst.Shared;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class DeleteDocumentHandler : BaseCommandHandler<DeleteDocument>
    {
        public DeleteDocumentHandler(ISession session) : base(session) { }

        protected override void ExecuteCore(DeleteDocument cmd)
        {
            // The load and the delete both run inside Exceptions.IgnoreException, so any handling
            // of a failure in either step is whatever that helper does.
            Exceptions.IgnoreException(() =>
            {
                var document = Session.Load<Domain.Document>(cmd.DocumentId);

                Session.Delete(document);
            });
        }
    }
}

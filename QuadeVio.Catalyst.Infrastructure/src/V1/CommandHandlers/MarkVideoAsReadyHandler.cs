/*
 * Sets ReadyToSync on the Domain.Video whose id is the command's FileId, which is the same value
 * SaveVideoHandler uses as the video's Id.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class MarkVideoAsReadyHandler : BaseCommandHandler<MarkVideoAsReady>
    {
        public MarkVideoAsReadyHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(MarkVideoAsReady cmd)
        {
            // Unlike the document handlers, this load is not wrapped in IgnoreException, and no
            // Save follows.
            var video = Session.Load<Domain.Video>(cmd.FileId);
            video.ReadyToSync = true;
        }
    }
}

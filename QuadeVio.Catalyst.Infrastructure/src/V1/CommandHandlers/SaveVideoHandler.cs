/*
 * Creates a new Domain.Video from a SaveVideo command and saves it. ReadyToSync is not set here;
 * MarkVideoAsReadyHandler sets it for the same FileId.
 */
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class SaveVideoHandler : BaseCommandHandler<SaveVideo>
    {
        public SaveVideoHandler(ISession session) : base(session) { }
        protected override void ExecuteCore(SaveVideo cmd)
        {
            // Some names change on the way in: FileId becomes the video's Id, Text becomes Name,
            // and PortalUserId becomes TherapistId.
            var video = new Domain.Video
            {
                TimeStampUtc = cmd.TimeStampUtc,
                TimeStampOffset = cmd.TimeStampOffset,
                Description = cmd.Description,
                Id = cmd.FileId,
                Name = cmd.Text,
                StudentCaseId = cmd.StudentCaseId,
                TherapistId = cmd.PortalUserId
            };

            Session.Save(video);
        }
    }
}

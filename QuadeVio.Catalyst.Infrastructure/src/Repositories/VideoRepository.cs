/*
 * Records a video save as a V1 SaveVideo command appended to the command log for the given user,
 * instead of writing the video to Realm here.
 */
using System;
using Realms;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.Databases;
using QuadeVio.Catalyst.Infrastructure.Services.Syncing;
using QuadeVio.Catalyst.Infrastructure.Services;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class VideoRepository
    {
        private RealmConfiguration config;

        public VideoRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public void SaveVideo(Guid fileId, string title, string description, Guid studentCaseId, Guid userId, double timestampOffset)
        {
            var command = new V1.Commands.SaveVideo(fileId, title, description, studentCaseId, userId, timestampOffset);
            // Requires TeachingService.Instance.User to be set. The organisation id comes from
            // that user, which may differ from the userId passed in.
            CommandLogService.Instance.AddToCommandLog(command, userId, TeachingService.Instance.User.OrganizationId);
        }
    }
}

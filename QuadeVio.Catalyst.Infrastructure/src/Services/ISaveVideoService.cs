/*
 * Contract for uploading queued and captured videos, updating legacy videos, removing log items
 * and checking a user's videos against production, with a SyncChanged event for listeners.
 */
using QuadeVio.Catalyst.Shared.EventHandlers;
using System;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface ISaveVideoService
    {
        event VideoSyncActivityHandler SyncChanged;
        Task UploadVideoQueue();
        Task UploadCapturedVideo(Guid portalUserId, Guid studentCaseId, string path, string title);
        Task UpdateLegacyVideos();
        Task RemoveLogItems();
        Task CheckVideoInProduction(Guid portalUserId, Guid organizationId);
    }
}

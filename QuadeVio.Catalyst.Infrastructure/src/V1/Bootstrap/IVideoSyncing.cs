/*
 * Contract for video upload and cleanup: queued and captured uploads, legacy-video updates and
 * log-item removal, plus a SyncChanged event. Its members are the same as ISaveVideoService's,
 * minus CheckVideoInProduction.
 */
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared.EventHandlers;
using System;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public interface IVideoSyncing
    {
        Task UploadVideoQueue();

        Task UploadCapturedVideo(Guid portalUserId, Guid studentCaseId, string path, string title);

        Task UpdateLegacyVideos();

        Task RemoveLogItems();

        event VideoSyncActivityHandler SyncChanged;
    }
}

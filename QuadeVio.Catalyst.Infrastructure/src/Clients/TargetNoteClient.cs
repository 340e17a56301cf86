/*
 * Pulls the target notes changed for one student and applies them to the SQL store.
 * GetTargetNotesAsync gets a token, requests the notes, logs the count and timing, and passes the
 * list to SaveSQL. SaveSQL deletes notes flagged IsDeleted and creates or updates the rest,
 * reading each through the shared session in AppSingleton.Repository. Errors anywhere are logged
 * and reported as false.
 */
namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    using QuadeVio.Catalyst.Domain;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
    using QuadeVio.Catalyst.Models.Read;
    using QuadeVio.Catalyst.Shared;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    public class TargetNoteClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;
        private IUnitOfWork unitOfWork;
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public TargetNoteClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// The request goes to the endpoint plus
        /// /v1/selectivesyncv2/organization/{organizationId}/student/{studentCaseId}/targetnotes?updated={ticks}.
        /// A true result means both the fetch and the save finished.
        /// </summary>
        public async Task<bool> GetTargetNotesAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                string authToken = await authTokenService.GetToken();

                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/targetnotes?updated={ticks}";

                var notes = requestProvider.GetAsync<List<TargetNoteModel>>(url, authToken).GetAwaiter().GetResult();

                // Timing stops before logging, so the recorded duration covers only the token
                // fetch and the request. A null response throws on notes.Count below, so the catch
                // returns false and nothing is saved.
                watch.Stop();

                DebugLog("GetTargetNotesAsync", url, notes.Count, "Notes");
                HttpCallLog("GetTargetNotesAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(notes);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetTargetNotesAsync");
                string message = "Error syncing target notes";
                Serilog.Log.Error(ex, message);
                return false;
            }
        }

        private void SaveSQL(List<TargetNoteModel> notes)
        {
            // Only null returns early; an empty list passes through the loop with no writes.
            if(notes == null) { return; };

            foreach (TargetNoteModel note in notes)
            {
                if (note.IsDeleted)
                {
                    // Removed by TargetNoteId without a lookup.
                    unitOfWork.TargetNoteRepository.Delete(note.TargetNoteId);
                    continue;
                }

                var current = AppSingleton.Repository.Session.Get<TargetNote>(note.TargetNoteId);
                if (current == null)
                {
                    // A new note stores its TargetId, PortalUserId and SiteId, which the update
                    // branch never changes afterwards. IsDeleted is false here because deleted
                    // notes continued above.
                    TargetNote tnote = new TargetNote
                    {
                        TargetNoteId = note.TargetNoteId,
                        TargetId = note.TargetId,
                        PortalUserId = note.PortalUserId,
                        LocationId = note.LocationId,
                        Text = note.Text,
                        TimeStampUtc = note.TimeStampUtc,
                        TimeStampOffset = note.TimeStampOffset,
                        DateLastUpdated = note.DateLastUpdated,
                        IsDeleted = note.IsDeleted
                        ,SiteId=note.SiteId
                    };
                    unitOfWork.TargetNoteRepository.Create(tnote);
                }
                else
                {
                    // An existing note takes only its location, text, timestamps and IsDeleted
                    // from the server. TargetId, PortalUserId and SiteId stay as first stored.
                    current.LocationId = note.LocationId;
                    current.Text = note.Text;
                    current.TimeStampUtc = note.TimeStampUtc;
                    current.TimeStampOffset = note.TimeStampOffset;
                    current.DateLastUpdated = note.DateLastUpdated;
                    current.IsDeleted = note.IsDeleted;
                    unitOfWork.TargetNoteRepository.Update(current);
                }

            }

        }
    }
}

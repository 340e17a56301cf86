/*
 * Fetches the notes of one student case from the selective-sync API and stores them only in Realm;
 * there is no SQL pass for notes. GetNoteAsync awaits a token and the request, logs the count and
 * timing, then hands the list to SaveRealm. SaveRealm deletes notes flagged as deleted if they
 * exist, and saves every other note as a freshly built Realm object. Failures are tracked and
 * logged, and the method returns false.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Serilog;
using RealmNote = QuadeVio.Catalyst.RealmDomain.Note;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// Gets its logging and exception-tracking helpers from BaseClient.
    /// </summary>
    public class NoteClient : BaseClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAuthTokenService authTokenService;

        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public NoteClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;

        }

        /// <summary>
        /// Returns true once the notes are saved; a null response throws at notes.Count and
        /// produces false.
        /// </summary>
        public async Task<bool> GetNoteAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();

                var authToken = await authTokenService.GetToken();
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/notes?updated={ticks}";
                var notes = await requestProvider.GetAsync<System.Collections.Generic.List<NoteModel>>(apiUrl, authToken);

                watch.Stop();
                DebugLog("GetNoteAsync", apiUrl, notes.Count, "Notes");
                HttpCallLog("GetNoteAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveRealm(notes);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetNoteAsync");

                string msg = "Error syncing notes";
                Log.Error(ex, msg);
                return false;
            }
        }


        /// <summary>
        /// Unlike the other clients, the lookup passes n.NoteId to GetById as it is, without
        /// converting it to a string first.
        /// </summary>
        private void SaveRealm(System.Collections.Generic.List<NoteModel> notes)
        {
            if (notes == null)
                return;

            foreach (var n in notes)
            {
                if (n.IsDeleted)
                {
                    RealmNote t = unitOfWork.NoteRepository.GetById(n.NoteId);
                    if (t != null)
                        unitOfWork.NoteRepository.Delete(t);
                }
                else
                {
                    // SpecifyKind marks the timestamp as UTC so the DateTimeOffset conversion
                    // gives offset zero; without it, an Unspecified value would be treated as
                    // local time and shifted. For example, 10:00 with Kind Unspecified on a device
                    // at +02:00 would become 10:00+02:00 instead of 10:00+00:00. The stored
                    // TimeStampOffset is passed separately.
                    RealmNote n1 = new RealmNote(n.NoteId,
                                                                n.StudentCaseId,
                                                                (DateTimeOffset)DateTime.SpecifyKind(n.TimeStampUtc, DateTimeKind.Utc),
                                                                n.TimeStampOffset,
                                                                n.Title,
                                                                n.Body,
                                                                n.TherapistId,
                                                                n.TherapistName,
                                                                n.IsDeleted);

                    unitOfWork.NoteRepository.Save(n1);
                }
            }
        }
    }
}

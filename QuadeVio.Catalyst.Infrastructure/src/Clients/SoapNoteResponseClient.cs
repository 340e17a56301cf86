/*
 * Fetches the SOAP note responses of one student case and mirrors them into the SQL store, then
 * the Realm store. GetSoapNoteResponsesAsync awaits a token, blocks on the request, stops its
 * timer, logs, and then calls SaveSQL followed by SaveRealm. Each save handles items one at a
 * time: a deleted response removes the record, and any other response is created or updated. On
 * any exception the error is tracked, logged and returned as false.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class SoapNoteResponseClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;
        private IUnitOfWork unitOfWork;
        /// <summary>
        /// Ends with a slash and stops before "organization", because the URI below appends the
        /// getsoapnoteresponses segment directly and only then adds the organization and student
        /// path.
        /// </summary>
        const string baseUrl = "/v1/selectivesyncv2/";

        public SoapNoteResponseClient(IRequestProvider requestProvider,
                                      IUnitOfWork unitOfWork,
                                      IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        public async Task<bool> GetSoapNoteResponsesAsync(Guid organizationId,
                                                          Guid studentCaseId,
                                                          long ticks)
        {
            try
            {
                // Timing covers the token fetch and the request. The stopwatch stops before the
                // saves, so HttpCallLog gets network time only.
                var watch = new Stopwatch();
                watch.Start();

                var token = await this.authTokenService.GetToken();

                var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}getsoapnoteresponses/new/organization/{organizationId}/student/{studentCaseId}?updated={ticks}";

                // Blocking on GetResult rethrows the request's exception unwrapped, and the catch
                // below handles it.
                var items = requestProvider.GetAsync<System.Collections.Generic.List<SoapNoteResponseModel>>(uri, token).GetAwaiter().GetResult();

                watch.Stop();

                // A null list throws at Count here, skips both saves and returns false.
                DebugLog("GetSoapNoteResponsesAsync", uri, items.Count, "Soap Notes");

                HttpCallLog("GetSoapNoteResponsesAsync", watch.Elapsed, organizationId, studentCaseId);

                // An exception inside SaveSQL prevents SaveRealm from running for any item in this
                // batch.
                SaveSQL(items);
                SaveRealm(items);

                return true;

            } catch (Exception ex)
            {
                var msg = $"Error syncing soap note responses";

                // Tracked with the method name before the error is logged, and false then tells
                // the caller the sync failed.
                this.TrackException(ex, "GetSoapNoteResponsesAsync");

                Log.Error(ex, msg);
                return false;
            }
        }

        void SaveRealm(System.Collections.Generic.List<SoapNoteResponseModel> soapNotes)
        {
            if (soapNotes == null)
                return;

            foreach (var item in soapNotes)
            {
                // Realm lookups use the id as a string.
                var id = item.SoapNoteResponseId.ToString();

                if (item.IsDeleted)
                {
                    // The record is looked up before deletion, so a response never stored locally
                    // is simply skipped.
                    var exist = unitOfWork.SoapNoteRepository.GetById(id);
                    if (exist != null)
                    {
                        unitOfWork.SoapNoteRepository.Delete(exist);
                    }
                }
                else
                {
                    // The timestamp and last-updated values are cast explicitly to DateTimeOffset.
                    // The start and end times are treated as optional: a null stays null, and a
                    // present value is converted to DateTimeOffset?.
                    var savingItem = new RealmDomain.SoapNoteResponse(
                        soapNoteResponseId: item.SoapNoteResponseId,
                        soapNoteTemplateId: item.SoapNoteTemplateId,
                        organizationId: item.OrganizationId,
                        formId: item.FormId,
                        studentCaseId: item.StudentCaseId,
                        portalUserId: item.PortalUserId,
                        formResponseId: item.FormResponseId,
                        therapistName: item.TherapistName,
                        responseTimeStampUtc: (DateTimeOffset)item.ResponseTimeStampUtc,
                        dateLastUpdated: (DateTimeOffset)item.DateLastUpdated,
                        isDeleted: item.IsDeleted,
                        wasEnteredOnPortal: item.WasEnteredOnPortal,
                        startTimeUtc: item.StartTimeUtc != null ? (DateTimeOffset?)item.StartTimeUtc.GetValueOrDefault() : null,
                        endTimeUtc: item.EndTimeUtc != null ? (DateTimeOffset?)item.EndTimeUtc.GetValueOrDefault() : null
                    );
                    unitOfWork.SoapNoteRepository.Save(savingItem);
                }
            }
        }

        void SaveSQL(System.Collections.Generic.List<SoapNoteResponseModel> soapNotes)
        {
            if (soapNotes == null)
                return;

            foreach (var item in soapNotes)
            {
                if (item.IsDeleted)
                {
                    // SQL deletion is by id only, with no existence check in this method.
                    unitOfWork.SoapNoteRepository.Delete(item.SoapNoteResponseId);
                }
                else
                {
                    // The existence check reads through the application-wide session, and the
                    // writes go through the unit of work.
                    var exist = AppSingleton.Repository.Session.Get<Domain.SoapNoteResponse>(item.SoapNoteResponseId);

                    if (exist == null)
                    {
                        // A new row copies all 14 fields from the server model as they are, with
                        // no date conversion.
                        var savingItem = new Domain.SoapNoteResponse
                        {
                            SoapNoteResponseId = item.SoapNoteResponseId,
                            SoapNoteTemplateId = item.SoapNoteTemplateId,
                            OrganizationId = item.OrganizationId,
                            FormId = item.FormId,
                            StudentCaseId = item.StudentCaseId,
                            PortalUserId = item.PortalUserId,
                            FormResponseId = item.FormResponseId,
                            ResponseTimeStampUtc = item.ResponseTimeStampUtc,
                            DateLastUpdated = item.DateLastUpdated,
                            IsDeleted = item.IsDeleted,
                            WasEnteredOnPortal = item.WasEnteredOnPortal,
                            TherapistName = item.TherapistName,
                            StartTimeUtc = item.StartTimeUtc,
                            EndTimeUtc = item.EndTimeUtc
                        };
                        unitOfWork.SoapNoteRepository.Create(savingItem);
                    }
                    else
                    {
                        // Seven fields are refreshed, and the template, organization, form,
                        // student case, portal user and form response ids keep their stored
                        // values. IsDeleted is always false here, because deleted items took the
                        // first branch.
                        exist.ResponseTimeStampUtc = item.ResponseTimeStampUtc;
                        exist.DateLastUpdated = item.DateLastUpdated;
                        exist.IsDeleted = item.IsDeleted;
                        exist.WasEnteredOnPortal = item.WasEnteredOnPortal;
                        exist.TherapistName = item.TherapistName;
                        exist.StartTimeUtc = item.StartTimeUtc;
                        exist.EndTimeUtc = item.EndTimeUtc;
                        unitOfWork.SoapNoteRepository.Update(exist);
                    }
                }
            }
        }
    }
}

/*
 * Pulls the functional analyses of one student case from the selective-sync API and mirrors them
 * into two local stores: a SQL store reached through a session, and a Realm store. Both stores are
 * written through the same unit of work. GetFunctionalAnalysisAsync builds the URL, fetches the
 * list and logs the count and timing. It then hands the same list to SaveSQL and after that to
 * SaveRealm. Each save deletes records flagged as deleted and writes the rest. Any exception is
 * tracked, logged and turned into a false result instead of being rethrown.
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
using FunctionalAnalysis = QuadeVio.Catalyst.Domain.Assessments.FunctionalAnalysis;
using RealmFunctionalAnalysis = QuadeVio.Catalyst.RealmDomain.Assessments.FunctionalAnalysis;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// DebugLog, HttpCallLog and TrackException used below come from BaseClient, whose constructor
    /// also receives the unit of work.
    /// </summary>
    public class FunctionalAnalsysisClient : BaseClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAuthTokenService authTokenService;


        /// <summary>
        /// The full URL is ApiEndPointUrl + this prefix +
        /// /{organizationId}/student/{studentCaseId}/functionalanalysis?updated={ticks}.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public FunctionalAnalsysisClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;

        }

        /// <summary>
        /// Returns true only when the token fetch, the request and both saves finish without an
        /// exception; ticks is sent unchanged as the updated query value.
        /// </summary>
        public async Task<bool> GetFunctionalAnalysisAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                // The timer covers the token fetch and the HTTP call but is stopped before the
                // saves, so local writes are not part of the logged time.
                var watch = new Stopwatch();
                watch.Start();

                var authToken = await authTokenService.GetToken();
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/functionalanalysis?updated={ticks}";
                // A null response throws at functionalAnalysis.Count below, which lands in the
                // catch and yields false.
                var functionalAnalysis = requestProvider.GetAsync<System.Collections.Generic.List<FunctionalAnalysisModel>>(apiUrl, authToken).GetAwaiter().GetResult();

                watch.Stop();
                DebugLog("GetFunctionalAnalysisAsync", apiUrl, functionalAnalysis.Count, "Functional Analysis");
                HttpCallLog("GetFunctionalAnalysisAsync", watch.Elapsed, organizationId, studentCaseId);

                // SQL is written before Realm; if SaveSQL throws partway, SaveRealm is skipped and
                // the method returns false.
                SaveSQL(functionalAnalysis);
                SaveRealm(functionalAnalysis);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetFunctionalAnalysisAsync");

                string msg = "Error syncing functional analysis";
                Log.Error(ex, msg);
                return false;
            }
        }

        /// <summary>
        /// For a deleted record it looks the Realm object up by the Guid's string form and deletes
        /// it only if found, so deleting an unknown id does nothing. Every other record is rebuilt
        /// from the model and passed to Save with no prior lookup.
        /// </summary>
        private void SaveRealm(System.Collections.Generic.List<FunctionalAnalysisModel> fas)
        {
            if (fas == null)
                return;

            foreach (var fa in fas)
            {
                var id = fa.FunctionalAnalysisId.ToString();

                if (fa.IsDeleted)
                {
                    RealmFunctionalAnalysis t = unitOfWork.FunctionalAnalysisRepository.GetById(id);
                    if (t != null)
                        unitOfWork.FunctionalAnalysisRepository.Delete(t);
                }
                else
                {
                    // IsDeleted passed here is always false, because deleted records took the
                    // branch above.
                    RealmFunctionalAnalysis fa1 = new RealmFunctionalAnalysis(fa.FunctionalAnalysisId,
                                                                fa.StudentCaseId,
                                                                fa.Name,
                                                                fa.NumberOfSessions,
                                                                fa.SessionDuration,
                                                                fa.Status,
                                                                fa.Behaviors,
                                                                fa.Conditions,
                                                                fa.DateLastUpdated,
                                                                fa.IsDeleted);

                    unitOfWork.FunctionalAnalysisRepository.Save(fa1);
                }
            }
        }

        /// <summary>
        /// Deleted records are removed by Guid without a lookup. Others are looked up through the
        /// session, then either created from the model or copied onto the stored entity and
        /// updated.
        /// </summary>
        private void SaveSQL(System.Collections.Generic.List<FunctionalAnalysisModel> fas)
        {
            if (fas == null)
                return;

            foreach (var fa in fas)
            {
                if (fa.IsDeleted)
                {
                    unitOfWork.FunctionalAnalysisRepository.Delete(fa.FunctionalAnalysisId);
                }
                else
                {
                    var dbEntry = AppSingleton.Repository.Session.Get<FunctionalAnalysis>(fa.FunctionalAnalysisId);
                    if (dbEntry == null)
                    {
                        var fa1 = new FunctionalAnalysis
                        {
                            FunctionalAnalysisId = fa.FunctionalAnalysisId,
                            StudentCaseId = fa.StudentCaseId,
                            Name = fa.Name,
                            NumberOfSessions = fa.NumberOfSessions,
                            SessionDuration = fa.SessionDuration,
                            Status = fa.Status,
                            Behaviors = fa.Behaviors,
                            Conditions = fa.Conditions,
                            DateLastUpdated = fa.DateLastUpdated,
                            Archived = fa.Archived,
                            IsDeleted = fa.IsDeleted
                        };

                        unitOfWork.FunctionalAnalysisRepository.Create(fa1);
                    }
                    else
                    {
                        // The ids and StudentCaseId keep their stored values; only the content,
                        // status, timestamp and flags are refreshed.
                        dbEntry.Name = fa.Name;
                        dbEntry.NumberOfSessions = fa.NumberOfSessions;
                        dbEntry.SessionDuration = fa.SessionDuration;
                        dbEntry.Status = fa.Status;
                        dbEntry.Behaviors = fa.Behaviors;
                        dbEntry.Conditions = fa.Conditions;
                        dbEntry.DateLastUpdated = fa.DateLastUpdated;
                        dbEntry.Archived = fa.Archived;
                        dbEntry.IsDeleted = fa.IsDeleted;
                        unitOfWork.FunctionalAnalysisRepository.Update(dbEntry);
                    }
                }
            }


        }
    }
}

/*
 * Pulls the preference assessments of one student case from the selective-sync API and writes them
 * to the SQL store only. GetPreferenceAssessmentsAsync gets a token, awaits the
 * preferenceassessments request and logs the count and timing. It then passes the list to SaveSQL.
 * SaveSQL deletes records flagged as deleted and creates or updates the rest by PreferenceId. Any
 * exception is tracked and logged and the method returns false.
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
using Preference = QuadeVio.Catalyst.Domain.Assessments.Preference;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// Inherits DebugLog, HttpCallLog and TrackException from BaseClient, whose constructor also
    /// takes the unit of work.
    /// </summary>
    public class PreferenceClient : BaseClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IAuthTokenService authTokenService;
        private readonly IUnitOfWork unitOfWork;

        /// <summary>
        /// The request URL is ApiEndPointUrl + this prefix +
        /// /{organizationId}/student/{studentCaseId}/preferenceassessments?updated={ticks}.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public PreferenceClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;

        }

        /// <summary>
        /// Returns true once SaveSQL completes; a null list throws at preferences.Count and ends in
        /// the catch with false.
        /// </summary>
        public async Task<bool> GetPreferenceAssessmentsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                // The logged time covers the token fetch and the request, not the SQL writes that
                // follow.
                var watch = new Stopwatch();
                watch.Start();

                var authToken = await authTokenService.GetToken();
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/preferenceassessments?updated={ticks}";
                var preferences = await requestProvider.GetAsync<System.Collections.Generic.List<PreferenceModel>>(apiUrl, authToken);

                watch.Stop();
                DebugLog("GetPreferenceAssessmentsAsync", apiUrl, preferences.Count, "Preferences");
                HttpCallLog("GetPreferenceAssessmentsAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(preferences);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetPreferenceAssessmentsAsync");

                string msg = "Error syncing preference assessment";
                Log.Error(ex, msg);
                return false;
            }
        }


        /// <summary>
        /// A record flagged IsDeleted is deleted by PreferenceId without a lookup. Otherwise the
        /// session lookup chooses Create for a new id or Update for an existing entity.
        /// </summary>
        private void SaveSQL(System.Collections.Generic.List<PreferenceModel> preferences)
        {
            if (preferences == null)
                return;

            foreach (var p in preferences)
            {
                if (p.IsDeleted)
                {
                    unitOfWork.PreferenceRepository.Delete(p.PreferenceId);
                }
                else
                {
                    var dbEntry = AppSingleton.Repository.Session.Get<Preference>(p.PreferenceId);
                    if (dbEntry == null)
                    {
                        // New entities copy every field from the model; IsDeleted is always false
                        // here because deleted records took the branch above.
                        var p1 = new Preference()
                        {
                            PreferenceId = p.PreferenceId,
                            StudentCaseId = p.StudentCaseId,
                            Name = p.Name,
                            Definition = p.Definition,
                            Kind = p.Kind,
                            Measurement = p.Measurement,
                            SessionDurationSeconds = p.SessionDurationSeconds,
                            AllowOverride = p.AllowOverride,
                            DateLastUpdated = p.DateLastUpdated,
                            IsDeleted = p.IsDeleted,
                            Archived = p.Archived,
                            MaxIntervalSeconds = p.MaxIntervalSeconds,
                            NumberOfSessions = p.NumberOfSessions
                        };

                        unitOfWork.PreferenceRepository.Create(p1);
                    }
                    else
                    {
                        // PreferenceId and StudentCaseId keep their stored values; all measurement
                        // settings, flags and the timestamp are overwritten.
                        dbEntry.Name = p.Name;
                        dbEntry.Definition = p.Definition;
                        dbEntry.Kind = p.Kind;
                        dbEntry.Measurement = p.Measurement;
                        dbEntry.SessionDurationSeconds = p.SessionDurationSeconds;
                        dbEntry.AllowOverride = p.AllowOverride;
                        dbEntry.DateLastUpdated = p.DateLastUpdated;
                        dbEntry.IsDeleted = p.IsDeleted;
                        dbEntry.Archived = p.Archived;
                        dbEntry.MaxIntervalSeconds = p.MaxIntervalSeconds;
                        dbEntry.NumberOfSessions = p.NumberOfSessions;
                        unitOfWork.PreferenceRepository.Update(dbEntry);
                    }
                }
            }


        }
    }
}

/*
 * Fetches the interval schedules of one student case from the selective-sync API and writes them
 * to both the SQL store and the Realm store. Both stores are reached through the unit of work's
 * IntervalScheduleRepository. GetIntervalSchedulesAsync gets a token, calls the endpoint and logs
 * the count and timing. It then runs SaveSQL followed by SaveRealm on the same list. A record
 * flagged IsDeleted is removed from each store; any other record is inserted or overwritten.
 * Errors end in a logged, tracked false result rather than an exception.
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
using IntervalSchedule = QuadeVio.Catalyst.Domain.IntervalSchedule;
using RealmIntervalSchedule = QuadeVio.Catalyst.RealmDomain.IntervalSchedule;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// The logging and exception helpers called below are inherited from BaseClient, which is
    /// handed the unit of work in the constructor.
    /// </summary>
    public class IntervalScheduleClient : BaseClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAuthTokenService authTokenService;

        /// <summary>
        /// Prefix placed between the configured endpoint and the
        /// /{organizationId}/student/{studentCaseId}/intervalschedules?updated={ticks} tail.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public IntervalScheduleClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;

        }

        /// <summary>
        /// Returns true only if the token, the request and both store writes all succeed;
        /// organizationId and studentCaseId become path segments and ticks the updated query value.
        /// </summary>
        public async Task<bool> GetIntervalSchedulesAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                // Elapsed time spans the token fetch and the HTTP call only, since the watch stops
                // before any store is written.
                var watch = new Stopwatch();
                watch.Start();


                var authToken = await authTokenService.GetToken();
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/intervalschedules?updated={ticks}";
                // If the response is null, intervalSchedules.Count below throws and the method
                // returns false from the catch.
                var intervalSchedules = requestProvider.GetAsync<System.Collections.Generic.List<IntervalScheduleModel>>(apiUrl, authToken).GetAwaiter().GetResult();

                watch.Stop();
                DebugLog("GetIntervalSchedulesAsync", apiUrl, intervalSchedules.Count, "Interval Schedules");
                HttpCallLog("GetIntervalSchedulesAsync", watch.Elapsed, organizationId, studentCaseId);

                // Order matters for failure handling: an exception inside SaveSQL means SaveRealm
                // never runs for this batch.
                SaveSQL(intervalSchedules);
                SaveRealm(intervalSchedules);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetIntervalSchedulesAsync");

                string msg = "Error syncing interval schedules";
                Log.Error(ex, msg);
                return false;
            }
        }

        /// <summary>
        /// Deletion looks the Realm object up by the Guid converted to a string and removes it only
        /// when one is found. Non-deleted records are rebuilt in full, including OrganizationId and
        /// SiteId, and passed to Save without checking whether they already exist.
        /// </summary>
        private void SaveRealm(System.Collections.Generic.List<IntervalScheduleModel> intervalSchedules)
        {
            if (intervalSchedules == null)
                return;

            foreach (var s in intervalSchedules)
            {
                var id = s.IntervalScheduleId.ToString();

                if (s.IsDeleted)
                {
                    RealmIntervalSchedule t = unitOfWork.IntervalScheduleRepository.GetById(id);
                    if (t != null)
                        unitOfWork.IntervalScheduleRepository.Delete(t);
                }
                else
                {
                    // s.IsDeleted is always false at this point, since deleted records were
                    // handled above.
                    RealmIntervalSchedule s1 = new RealmIntervalSchedule(s.IntervalScheduleId,
                                                                s.StudentCaseId,
                                                                s.Name,
                                                                s.IntervalInSeconds,
                                                                s.RecordDurationInSeconds,
                                                                s.AutoStart,
                                                                s.StopAfter,
                                                                s.PlaySound,
                                                                s.DateLastUpdated,
                                                                s.IsDeleted,
                                                                s.OrganizationId,
                                                                s.SiteId);

                    unitOfWork.IntervalScheduleRepository.Save(s1);
                }
            }
        }

        /// <summary>
        /// Deleted records go straight to Delete by Guid. Others are fetched through the session by
        /// IntervalScheduleId to choose between creating a new entity and updating the stored one.
        /// </summary>
        private void SaveSQL(System.Collections.Generic.List<IntervalScheduleModel> intervalSchedules)
        {
            if (intervalSchedules == null)
                return;

            foreach (var s in intervalSchedules)
            {
                if (s.IsDeleted)
                {
                    unitOfWork.IntervalScheduleRepository.Delete(s.IntervalScheduleId);
                }
                else
                {
                    var dbEntry = AppSingleton.Repository.Session.Get<IntervalSchedule>(s.IntervalScheduleId);
                    if (dbEntry == null)
                    {
                        // A new row takes every field from the model, including OrganizationId and
                        // SiteId.
                        var s1 = new IntervalSchedule
                        {
                            IntervalScheduleId = s.IntervalScheduleId,
                            StudentCaseId = s.StudentCaseId,
                            StopAfter = s.StopAfter,
                            Name = s.Name,
                            IntervalInSeconds = s.IntervalInSeconds,
                            RecordDurationInSeconds = s.RecordDurationInSeconds,
                            DateLastUpdated = s.DateLastUpdated,
                            AutoStart = s.AutoStart,
                            PlaySound = s.PlaySound,
                            OrganizationId = s.OrganizationId,
                            IsDeleted = s.IsDeleted,
                            SiteId = s.SiteId
                        };

                        unitOfWork.IntervalScheduleRepository.Create(s1);
                    }
                    else
                    {
                        // On update, StudentCaseId, OrganizationId and SiteId keep the values
                        // stored at creation; the timing settings, name, flags and timestamp are
                        // overwritten from the model.
                        dbEntry.Name = s.Name;
                        dbEntry.IntervalInSeconds = s.IntervalInSeconds;
                        dbEntry.DateLastUpdated = s.DateLastUpdated;
                        dbEntry.StopAfter = s.StopAfter;
                        dbEntry.RecordDurationInSeconds = s.RecordDurationInSeconds;
                        dbEntry.AutoStart = s.AutoStart;
                        dbEntry.PlaySound = s.PlaySound;
                        dbEntry.IsDeleted = s.IsDeleted;
                        unitOfWork.IntervalScheduleRepository.Update(dbEntry);
                    }
                }
            }


        }
    }
}

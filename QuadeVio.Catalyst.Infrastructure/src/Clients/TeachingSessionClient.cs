/*
 * Pulls the teaching sessions changed for one student and mirrors them into the SQL store and the
 * Realm store. GetTeachingAsync gets a token, requests the sessions, logs the count and timing,
 * then calls SaveSQL before SaveRealm on the same list. Both stores follow the same rule: sessions
 * flagged IsDeleted are removed and the rest are written. The SQL path reads before it writes,
 * while the Realm path rebuilds each object. A failure in the request or in either save is logged
 * and reported as false.
 */
namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    using QuadeVio.Catalyst.Domain;
    using QuadeVio.Catalyst.Infrastructure.Repositories;
    using QuadeVio.Catalyst.Infrastructure.Services;
    using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
    using QuadeVio.Catalyst.Models.Read;
    using QuadeVio.Catalyst.RealmDomain;
    using QuadeVio.Catalyst.Shared;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;


    public class TeachingSessionClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;
        private IUnitOfWork unitOfWork;
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public TeachingSessionClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// The request goes to the endpoint plus
        /// /v1/selectivesyncv2/organization/{organizationId}/student/{studentCaseId}/teachingsessions?updated={ticks}.
        /// A true result means the fetch and both saves finished.
        /// </summary>
        public async Task<bool> GetTeachingAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                Stopwatch watch = new Stopwatch();
                watch.Start();

                string authToken = await authTokenService.GetToken();

                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/teachingsessions?updated={ticks}";

                var teachingSessions = requestProvider.GetAsync<List<TeachingSessionsModel>>(url, authToken).GetAwaiter().GetResult();

                watch.Stop();

                // A null response throws on Count here, so the catch returns false and neither
                // store is touched.
                DebugLog("GetTeachingAsync", url, teachingSessions.Count, "Teaching Sessions");
                HttpCallLog("GetTeachingAsync", watch.Elapsed, organizationId, studentCaseId);

                // SQL comes first and Realm second. An exception in SaveSQL skips SaveRealm
                // entirely, while one in SaveRealm is raised only after SaveSQL has run.
                SaveSQL(teachingSessions);
                SaveRealm(teachingSessions);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetTeachingAsync");
                string message = "Error syncing teaching sessions";
                Serilog.Log.Error(ex, message);
                return false;
            }
        }

        /// <summary>
        /// Realm lookups use the string form of TeachingSessionId. A deleted session is removed
        /// only when Realm returns it; a session Realm never held is skipped.
        /// </summary>
        private void SaveRealm(List<TeachingSessionsModel> teachingSessions)
        {
            if (teachingSessions == null) { return; };

            foreach (TeachingSessionsModel session in teachingSessions)
            {
                var id = session.TeachingSessionId.ToString();

                if (session.IsDeleted)
                {
                    RealmDomain.TeachingSessions realmTeachingSessions;

                    realmTeachingSessions = unitOfWork.TeachingSessionRepository.GetById(id);

                    if (realmTeachingSessions != null)
                    {
                        unitOfWork.TeachingSessionRepository.Delete(realmTeachingSessions);
                    }

                    continue;
                }

                // The casts adapt the model's start and end values to the DateTimeOffset and
                // nullable DateTimeOffset parameters of the Realm constructor. IsDeleted is always
                // false here because deleted sessions continued above.
                var realmDomain = new RealmDomain.TeachingSessions(session.TeachingSessionId, 
                    session.StudentCaseId, 
                    session.PortalUserId, 
                    (DateTimeOffset)session.StartDateTimeUTC, 
                    (DateTimeOffset?)session.EndDateTimeUTC,
                    session.IsDeleted);

                // Save gets a newly built object for both new and existing sessions; this path
                // never reads before it writes.
                unitOfWork.TeachingSessionRepository.Save(realmDomain);
            }
        }

        /// <summary>
        /// Deleted sessions are removed by their Guid key. The rest are looked up through the
        /// shared session and created when missing or updated in place.
        /// </summary>
        private void SaveSQL(List<TeachingSessionsModel> teachingSessions)
        {
            if (teachingSessions == null) { return; };

            foreach (TeachingSessionsModel session in teachingSessions)
            {
                if (session.IsDeleted)
                {
                    unitOfWork.TeachingSessionRepository.Delete(session.TeachingSessionId);
                    continue;
                }
                var current = AppSingleton.Repository.Session.Get<QuadeVio.Catalyst.Domain.TeachingSessions>(session.TeachingSessionId);
                if (current == null)
                {
                    QuadeVio.Catalyst.Domain.TeachingSessions msession = new QuadeVio.Catalyst.Domain.TeachingSessions
                    {
                        TeachingSessionId = session.TeachingSessionId,
                        StudentCaseId = session.StudentCaseId,
                        PortalUserId = session.PortalUserId,
                        StartDateTimeUTC = session.StartDateTimeUTC,
                        EndDateTimeUTC= session.EndDateTimeUTC,
                        IsDeleted = session.IsDeleted
                    };

                    unitOfWork.TeachingSessionRepository.Create(msession);
                }
                else
                {
                    // An existing session takes only its start, end and IsDeleted values from the
                    // server. StudentCaseId and PortalUserId stay as first stored.
                    current.StartDateTimeUTC = session.StartDateTimeUTC;
                    current.EndDateTimeUTC = session.EndDateTimeUTC;
                    current.IsDeleted = session.IsDeleted;
                    unitOfWork.TeachingSessionRepository.Update(current);
                }

            }

        }
    }
}

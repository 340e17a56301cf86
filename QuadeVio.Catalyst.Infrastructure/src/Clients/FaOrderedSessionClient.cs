/*
 * Pulls one student's functional analysis ordered sessions changed since a tick value and mirrors
 * them locally. GetFaOrderedSessionAsync awaits a token, fetches the list and logs timing through
 * BaseClient, then passes the list to SaveSQL. It returns true on completion and false after
 * logging any exception. SaveSQL removes sessions flagged deleted by OrderedSessionId. For the
 * rest it either creates a FuntionalAnalysisOrderedSession or refreshes the stored one, reading
 * through AppSingleton.Repository.Session and writing through FaOrderedSessionRepository.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Domain.Assessments;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class FaOrderedSessionClient : BaseClient
    {
        /// <summary>
        /// Fields without modifiers are private; unitOfWork hides BaseClient's field of the same
        /// name, and the constructor sets both to one instance.
        /// </summary>
        IRequestProvider requestProvider;
        IUnitOfWork unitOfWork;
        IAuthTokenService authTokenService;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public FaOrderedSessionClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// ticks becomes the updated query value on a route scoped to organization and student. The
        /// time from before the token fetch to after the request goes to HttpCallLog, which logs
        /// only past 20 seconds.
        /// </summary>
        public async Task<bool> GetFaOrderedSessionAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();
                var token = await authTokenService.GetToken();
                string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/functionalanalysissessions?updated={ticks}";
                var sessions = requestProvider.GetAsync<List<FaOrderedSessionModel>>(url, token).GetAwaiter().GetResult();
                watch.Stop();

                DebugLog("GetFaOrderedSessionAsync", url, sessions.Count, "Fa Ordered Sessions");
                HttpCallLog("GetFaOrderedSessionAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(sessions);

                return true;
            }
            catch (Exception ex)
            {
                // A failure is logged through TrackException and again directly, then surfaces
                // only as false.
                TrackException(ex, "GetFaOrderedSessionAsync");
                string log = "Error syncing functional analysis ordered sessions";
                Log.Error(ex, log);
                return false;
            }
        }

        /// <summary>
        /// Null input does nothing. Records apply in list order, so a repeated OrderedSessionId
        /// ends in the state of its last entry.
        /// </summary>
        void SaveSQL(List<FaOrderedSessionModel> faOrderedSessions)
        {
            if (faOrderedSessions == null)
            {
                return;
            }

            foreach (FaOrderedSessionModel orderedSession in faOrderedSessions)
            {
                if (orderedSession.IsDeleted)
                {
                    unitOfWork.FaOrderedSessionRepository.Delete(orderedSession.OrderedSessionId);
                    continue;
                }

                var currFaOrderedSession = AppSingleton.Repository.Session.Get<FuntionalAnalysisOrderedSession>(orderedSession.OrderedSessionId);
                if (currFaOrderedSession == null)
                {
                    // A new session copies every field, including the FunctionalAnalysisId and
                    // StudentCaseId that link it to its analysis and student.
                    var newFaOrderedSession = new FuntionalAnalysisOrderedSession
                    {
                        OrderedSessionId = orderedSession.OrderedSessionId,
                        StudentCaseId = orderedSession.StudentCaseId,
                        FunctionalAnalysisId = orderedSession.FunctionalAnalysisId,
                        ConditionId = orderedSession.ConditionId,
                        Sequence = orderedSession.Sequence,
                        Identifier = orderedSession.Identifier,
                        Note = orderedSession.Note,
                        DateCompleted = orderedSession.DateCompleted,
                        DateLastUpdated = orderedSession.DateLastUpdated,
                        IsDeleted = orderedSession.IsDeleted,
                    };

                    unitOfWork.FaOrderedSessionRepository.Create(newFaOrderedSession);
                }
                else
                {
                    // Updates refresh ConditionId, Sequence, Identifier, Note, both dates and
                    // IsDeleted, but keep the stored StudentCaseId and FunctionalAnalysisId. A
                    // server change to either of those does not move an existing session.
                    // IsDeleted is always false here.
                    currFaOrderedSession.ConditionId = orderedSession.ConditionId;
                    currFaOrderedSession.Sequence = orderedSession.Sequence;
                    currFaOrderedSession.Identifier = orderedSession.Identifier;
                    currFaOrderedSession.Note = orderedSession.Note;
                    currFaOrderedSession.DateLastUpdated = orderedSession.DateLastUpdated;
                    currFaOrderedSession.DateCompleted = orderedSession.DateCompleted;
                    currFaOrderedSession.IsDeleted = orderedSession.IsDeleted;

                    unitOfWork.FaOrderedSessionRepository.Update(currFaOrderedSession);
                }
            }
        }
    }
}

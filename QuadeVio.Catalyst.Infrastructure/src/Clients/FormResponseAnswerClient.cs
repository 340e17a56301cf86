/*
 * Downloads form response answers for a student case and upserts them into the SQL store. It also
 * fetches the answers of a single form response without saving them. GetAnswersAsync gets its own
 * token, times the request, logs it, and passes the list to SaveSQL, returning true when all of
 * this succeeds. SaveSQL creates missing answers and updates existing ones by
 * FormResponseAnswerId; stored answers that the API leaves out are not touched.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class FormResponseAnswerClient : BaseClient, IFormResponseAnswerClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        private const string baseUrl = "/v1/selectivesyncv2/organization";
        public FormResponseAnswerClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }
        public async Task<bool> GetAnswersAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();
                // The stopwatch covers the token fetch and the HTTP call but not the save, so
                // HttpCallLog reports fetch time only.
                var token = await authTokenService.GetToken();
                var url = $"{ GlobalSetting.Instance.ApiEndPointUrl}{ baseUrl}/{organizationId}/student/{ studentCaseId}/soapnoteresponseanswers?updated={ticks}";

                var apiAnswers = requestProvider.GetAsync<List<FormResponseAnswerModel>>(url, token).GetAwaiter().GetResult();
                watch.Stop();
                DebugLog("GetAnswersAsync", url, apiAnswers.Count, "Answers");
                HttpCallLog("GetAnswersAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(apiAnswers);
                return true;
            }
            catch (Exception ex)
            {
                var message = $"Error syncing form response answers";
                // Failures are both tracked and logged, and the caller sees a false result instead
                // of an exception.
                TrackException(ex, "GetAnswersAsync");
                Log.Error(ex, message);
                return false;
            }
        }

        public async Task<List<FormResponseAnswerModel>> GetAnswersForFormResponse(Guid formResponseId)
        {
            try
            {
                var token = await authTokenService.GetToken();
                string fetchAnswersSuffix = "/v3/formresponses/formresponse";
                // This call uses the v3 form response route rather than the selective-sync prefix,
                // with the form response id appended.
                var url = $"{GlobalSetting.Instance.ApiEndPointUrl}{fetchAnswersSuffix}/{formResponseId}";

                var data = requestProvider.GetAsync<List<FormResponseAnswerModel>>(url, token).GetAwaiter().GetResult();

                if (data != null)
                    return data;
            }
            catch (Exception e)
            {
                Log.Error(e.Message);
            }
            // A null reply and an error both give an empty list, so callers cannot tell "no
            // answers" from a failed call.
            return new List<FormResponseAnswerModel>();
        }

        private void SaveSQL(List<FormResponseAnswerModel> answers)
        {
            // A null list saves nothing; an empty list loops zero times.
            if (answers == null) return;

            foreach (var answer in answers)
            {
                var sqlGet = AppSingleton.Repository.Session.Get<FormResponseAnswers>(answer.FormResponseAnswerId);
                if (sqlGet == null)
                {
                    var newAnswer = new FormResponseAnswers
                    {
                        FormResponseAnswerId = answer.FormResponseAnswerId,
                        FormEntryId = answer.FormEntryId,
                        Answer = answer.Answer,
                        FormResponseId = answer.FormResponseId,
                        ResponseTimeStampUtc = answer.ResponseTimeStampUtc
                    };
                    unitOfWork.FormResponseAnswerRepository.Create(newAnswer);
                }
                else
                {
                    // Existing rows get only a new Answer and ResponseTimeStampUtc; their
                    // FormEntryId and FormResponseId stay as first stored.
                    sqlGet.Answer = answer.Answer;
                    sqlGet.ResponseTimeStampUtc = answer.ResponseTimeStampUtc;
                    unitOfWork.FormResponseAnswerRepository.Update(sqlGet);
                }
            }
        }
    }
}

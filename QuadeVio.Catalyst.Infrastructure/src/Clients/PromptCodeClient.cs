/*
 * Pulls prompt codes from the selective-sync API, for a whole organization or for one student, and
 * reconciles them with local rows. Each fetch method builds a URL with the caller's ticks as the
 * updated value, blocks on the HTTP call, loads the matching local rows and passes both lists to
 * SaveAndDeletePromptCodes. That method splits the API rows by PromptCodeId into inserts, updates
 * done in slices of 500, and deletes. Errors are tracked and logged rather than thrown to the
 * caller.
 */
using Newtonsoft.Json.Linq;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared.Enums;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class PromptCodeClient : BaseClient
	{
		private const string baseUrl = "/v1/selectivesyncv2/organization";
		private readonly IRequestProvider requestProvider;
		private readonly IAuthTokenService authTokenService;
        private readonly IUnitOfWork unitOfWork;
        
        public PromptCodeClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
	        this.requestProvider = requestProvider;
	        this.authTokenService = authTokenService;
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Uses the token the caller supplies. Any exception, including one at model.Count on a
        /// null response, stops here, so the caller gets no result to check.
        /// </summary>
        public void GetPromptCodesAsync(Guid organizationId, string token, long ticks)
        {
	        try
	        {
		        var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/promptcodes?updated={ticks}";
		        var model = requestProvider.GetAsync<List<PromptCodeModel>>(uri, token).GetAwaiter().GetResult();

		        DebugLog(nameof(GetPromptCodesAsync), uri, model.Count, "Prompt Codes");
		        
                // Local rows are scoped to this organization, so only its codes can be updated or
                // deleted below.
                var promptCodes = unitOfWork.PromptCodeRepository.GetPromptCodes(organizationId);
                
		        SaveAndDeletePromptCodes(model, promptCodes);
	        }
	        catch (Exception e)
	        {
		        TrackException(e, nameof(GetPromptCodesAsync));
		        Log.Error(e, "Error syncing promptcodes");
	        }
        }

        /// <summary>
        /// Example: local ids {1,2,3}; API rows 2 and 4 are live and 3 is marked deleted. The live
        /// ids are {2,4}, so 4 is inserted, 2 is updated, 3 is deleted, and 1 is left alone because
        /// it is absent from the response.
        /// </summary>
        private void SaveAndDeletePromptCodes(List<PromptCodeModel> apiPromptCodes, IList<Domain.PromptCode> sqlPromptCodes)
        {
	        // A null or empty response changes nothing, deletions included.
	        if(apiPromptCodes == null || apiPromptCodes.Count == 0)
		        return;
            
	        var eligiblePromptCodes = apiPromptCodes.Where(x => !x.IsDeleted).ToList();

	        var sqlPromptCodeIds = sqlPromptCodes.Select(x => x.PromptCodeId).ToList();
            var apiPromptCodeIds = eligiblePromptCodes.Select(x => x.PromptCodeId).ToList();

            // With no local rows only inserts can apply, so the update and delete steps are
            // skipped.
            if (sqlPromptCodes.Count == 0)
	        {
		        InsertPromptCodes(eligiblePromptCodes);
                return;
            }
	        
	        var promtpCodeIdsNotInSQL = apiPromptCodeIds.Except(sqlPromptCodeIds).ToList();
	        var missingPromptCodes = eligiblePromptCodes.Where(promptCode => promtpCodeIdsNotInSQL.Contains(promptCode.PromptCodeId)).ToList();

	        InsertPromptCodes(missingPromptCodes);

	        {
		        var promptCodeIdsToUpdate = sqlPromptCodeIds.Intersect(apiPromptCodeIds).ToList();
                var promptCodesToUpdate = eligiblePromptCodes.Where(promptCode => promptCodeIdsToUpdate.Contains(promptCode.PromptCodeId)).ToList();
		        
		        UpdatePromptCodes(promptCodesToUpdate);

		        // Deletes are taken from the full API list, not the live list, and limited to ids
		        // stored locally.
		        var deletePromptCodes = apiPromptCodes.Where(x => x.IsDeleted).ToList();
		        var deletedPromptCodeIds = sqlPromptCodeIds.Intersect(deletePromptCodes.Select(x => x.PromptCodeId)).ToList();

		        foreach (var promptCodeId in deletedPromptCodeIds)
		        {
			        unitOfWork.PromptCodeRepository.Delete(promptCodeId);
		        }
	        }
        }

        /// <summary>
        /// Each slice of 500 has its own try block: a failing entity skips the rest of its slice
        /// while later slices still run. If CalculateBatches returns 3 for 1,200 codes, the slices
        /// are items 0–499, 500–999 and 1000–1199.
        /// </summary>
        public void UpdatePromptCodes(List<PromptCodeModel> promptCodes)
        {
	        if(promptCodes.Count == 0)
		        return;
	        
	        var promptCodesCount = promptCodes.Count();
	        var batches = CalculateBatches(500, promptCodesCount);

	        for (var i = 0; i < batches; i++)
	        {
		        try
		        {
			        var batchPromptCodes = promptCodes.Skip(500 * i).Take(500).ToList();
			        foreach (var item in batchPromptCodes)
			        {
				        // A row that is not found in the session is skipped rather than created.
				        var promptCode = AppSingleton.Repository.Session.Get<Domain.PromptCode>(item.PromptCodeId);

				        if (promptCode == null)
					        continue;

				        promptCode.SortOrder = item.SortOrder;
				        promptCode.Independent = item.Independent;
				        promptCode.Label = item.Label;
						promptCode.Abbreviation = item.Abbreviation;
				        promptCode.DTT = item.DTT;
						promptCode.Toileting = item.Toileting;
				        promptCode.TaskAnalysis = item.TaskAnalysis;
				        promptCode.Baseline = item.Baseline;
				        promptCode.Maintenance = item.Maintenance;
				        promptCode.Position = item.Position;
						
				        unitOfWork.PromptCodeRepository.Update(promptCode);
			        }
		        }
		        catch (Exception e)
		        {
			        TrackException(e, nameof(UpdatePromptCodes));
			        Log.Error(e, "Error updating promptcodes batch");
		        }
	        }
        }

        private void InsertPromptCodes(List<PromptCodeModel> promptCodes)
        {
	        if(promptCodes.Count == 0)
		        return;
	        
	        unitOfWork.PromptCodeRepository.InsertBatch(promptCodes);
        }

		/// <summary>
		/// Fetches its own token and times the token fetch plus the HTTP call for HttpCallLog.
		/// Returns true after a full reconcile and false if any step throws.
		/// </summary>
		public async Task<bool> GetPromptCodesByStudentAsync(Guid organizationId, Guid studentCaseId, long ticks)
		{
			try
			{
				Stopwatch watch = new Stopwatch();
				watch.Start();

				var token = await authTokenService.GetToken();
				var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/promptcodes?updated={ticks}";
				var model = requestProvider.GetAsync<List<PromptCodeModel>>(uri, token).GetAwaiter().GetResult();

				watch.Stop();

				DebugLog(nameof(GetPromptCodesByStudentAsync), uri, model.Count, "Prompt Codes");
				HttpCallLog(nameof(GetPromptCodesByStudentAsync), watch.Elapsed, organizationId, studentCaseId);

				var promptCodes = unitOfWork.PromptCodeRepository.GetStudentPromptCodes(organizationId, studentCaseId);

				SaveAndDeletePromptCodes(model, promptCodes);

				return true;
			}
			catch (Exception e)
			{
				TrackException(e, nameof(GetPromptCodesByStudentAsync));
				var message = "Error syncing promptcodes by student";
				Log.Error(e, message);

				return false;
			}
		}
	}
}

/*
 * Syncs an organization's prompt schedule codes from the selective-sync API into local storage.
 * GetPromptScheduleCodesAsync fetches with the caller's token and ticks, loads the organization's
 * local rows and hands both lists to SaveAndDeletePromptScheduleCodes. That method inserts ids
 * missing locally and updates ids present in both lists. No row is deleted here, and errors are
 * only logged.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared.Enums;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class PromptScheduleCodeClient : BaseClient
    {
	    private const string baseUrl = "/v1/selectivesyncv2/organization";
		private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
		private readonly IAuthTokenService authTokenService;

		public PromptScheduleCodeClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
		{
			this.requestProvider = requestProvider;
			this.unitOfWork = unitOfWork;
			this.authTokenService = authTokenService;
		}

		/// <summary>
		/// Exceptions are logged and swallowed, so the caller gets no signal of failure; unlike the
		/// prompt code client, nothing is passed to TrackException.
		/// </summary>
		public void GetPromptScheduleCodesAsync(Guid organizationId, string token, long ticks)
		{
			try
			{
				var uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/promptschedulecodes?updated={ticks}";
				var model = requestProvider.GetAsync<List<PromptScheduleCodeModel>>(uri, token).GetAwaiter().GetResult();

				DebugLog(nameof(GetPromptScheduleCodesAsync), uri, model.Count, "Prompt Schedule Code");

				var promptScheduleCodes = unitOfWork.PromptScheduleCodeRepository.GetPromptScheduleCodes(organizationId);
				SaveAndDeletePromptScheduleCodes(model, promptScheduleCodes);
			}
			catch (Exception e)
			{
				Log.Error(e, "Error syncing prompt schedule codes");
			}
		}

		private void SaveAndDeletePromptScheduleCodes(List<PromptScheduleCodeModel> apiPromptScheduleCodes, IList<Domain.PromptScheduleCode> sqlPromptScheduleCodes)
        {
	        // A null or empty response returns early, so local rows stay as they are.
	        if(apiPromptScheduleCodes == null || apiPromptScheduleCodes.Count == 0)
		        return;
            
	        // Every API row counts as eligible: there is no deleted-flag filter, and local rows
	        // missing from the response are kept.
	        var eligiblePromptScheduleCodes = apiPromptScheduleCodes;

	        var sqlPromptScheduleCodeIds = sqlPromptScheduleCodes.Select(x => x.Id).ToList();
            var apiPromptScheduleCodeIds = eligiblePromptScheduleCodes.Select(x => x.Id).ToList();

            // With no local rows, the whole response is inserted and the update step is skipped.
            if (sqlPromptScheduleCodes.Count == 0)
	        {
		        InsertPromptScheduleCodes(eligiblePromptScheduleCodes);
                return;
            }
	        
	        var promtpScheduleCodeIdsNotInSQL = apiPromptScheduleCodeIds.Except(sqlPromptScheduleCodeIds).ToList();
	        var missingPromptScheduleCodes = eligiblePromptScheduleCodes.Where(promptCode => promtpScheduleCodeIdsNotInSQL.Contains(promptCode.Id)).ToList();

	        InsertPromptScheduleCodes(missingPromptScheduleCodes);

	        // Example: local ids {A,B} and API ids {B,C} insert C and update B, while A is left
	        // untouched.
	        var promptCodeScheduleIdsToUpdate = sqlPromptScheduleCodeIds.Intersect(apiPromptScheduleCodeIds).ToList();
            var promptCodesSchedulesToUpdate = eligiblePromptScheduleCodes.Where(promptCodeSchedule => promptCodeScheduleIdsToUpdate.Contains(promptCodeSchedule.Id)).ToList();
	        
	        UpdatePromptScheduleCodes(promptCodesSchedulesToUpdate);
        }

        private void InsertPromptScheduleCodes(List<PromptScheduleCodeModel> promptScheduleCodes)
        {
	        if(promptScheduleCodes.Count == 0)
		        return;
	        
	        unitOfWork.PromptScheduleCodeRepository.InsertBatch(promptScheduleCodes);
        }

        /// <summary>
        /// Works in slices of 500 like the prompt code update, but the try block wraps each item,
        /// so a failing entity is logged with its id and the loop moves on to the next item.
        /// </summary>
        public void UpdatePromptScheduleCodes(List<PromptScheduleCodeModel> promptScheduleCodes)
        {
	        if(promptScheduleCodes.Count == 0)
		        return;
	        
	        var promptCodesCount = promptScheduleCodes.Count();
	        var batches = CalculateBatches(500, promptCodesCount);

	        for (var i = 0; i < batches; i++)
	        {
		        var batchPromptScheduleCodes = promptScheduleCodes.Skip(500 * i).Take(500).ToList();
		        foreach (var item in batchPromptScheduleCodes)
		        {
			        try
			        {
				        // Only Position and PromptCodeId are copied; an id not found in the
				        // session is skipped.
				        var promptScheduleCode = AppSingleton.Repository.Session.Get<Domain.PromptScheduleCode>(item.Id);

				        if (promptScheduleCode == null)
					        continue;

						promptScheduleCode.Position = item.Position;
						promptScheduleCode.PromptCodeId = item.PromptCodeId;
						unitOfWork.PromptScheduleCodeRepository.Update(promptScheduleCode);
			        }
			        catch (Exception e)
			        {
						Log.Error(e, "Error updating prompt schedule code {PromptScheduleCodeId}", item.Id);
			        }
		        }
	        }
        }
    }
}

/*
 * Pulls the organization's conditions changed since a tick value and mirrors them locally. Unlike
 * the per-student clients, GetConditionsAsync takes its token from the caller, runs synchronously,
 * returns nothing and only logs failures, so a caller cannot tell whether the sync worked. SaveSQL
 * looks rows up through AppSingleton.Repository.Session but writes through the unit of work's
 * ConditionRepository.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Realms;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class ConditionClient : BaseClient
    {
        private IRequestProvider requestProvider;
        /// <summary>
        /// Hides BaseClient's unitOfWork field; both are set to the same instance in the
        /// constructor.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public ConditionClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// ticks becomes the updated query value, and the URL is scoped to the organization rather
        /// than to a student.
        /// </summary>
        public void GetConditionsAsync(Guid organizationId, string token, long ticks)
        {
            try
            {
                string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/conditions?updated={ticks}";
                var conditions = requestProvider.GetAsync<List<ConditionModel>>(url, token).GetAwaiter().GetResult();

                DebugLog("GetConditionsAsync", url, conditions.Count, "Conditions");
                SaveSQL(conditions);
            }
            catch (Exception ex)
            {
                // The exception stops here after logging; nothing reaches the caller.
                Log.Error(ex, "Error syncing conditions");
            }
        }

        /// <summary>
        /// Deleted conditions are removed by ConditionId and the others are created or overwritten
        /// field by field, in list order. Null input does nothing.
        /// </summary>
        private void SaveSQL(List<ConditionModel> conditions)
        {
            if (conditions == null)
            {
                return;
            }

            foreach (ConditionModel condition in conditions)
            {
                if (condition.IsDeleted)
                {
                    unitOfWork.ConditionRepository.Delete(condition.ConditionId);
                    continue;
                }

                // Existence is checked through the app-wide session, while the writes below go
                // through ConditionRepository.
                var currCondition = AppSingleton.Repository.Session.Get<QuadeVio.Catalyst.Domain.Condition>(condition.ConditionId);
                if (currCondition == null)
                {
                    var newCondition = new QuadeVio.Catalyst.Domain.Condition
                    {
                        ConditionId = condition.ConditionId,
                        Name = condition.Name,
                        Abbreviation = condition.Abbreviation,
                        Definition = condition.Definition,
                        SortOrder = condition.SortOrder,
                        DateLastUpdated = condition.DateLastUpdated,
                        IsDeleted = condition.IsDeleted,
                    };

                    unitOfWork.ConditionRepository.Create(newCondition);
                }
                else
                {
                    // Every field except ConditionId is overwritten; IsDeleted is always false at
                    // this point.
                    currCondition.Name = condition.Name;
                    currCondition.Abbreviation = condition.Abbreviation;
                    currCondition.Definition = condition.Definition;
                    currCondition.SortOrder = condition.SortOrder;
                    currCondition.DateLastUpdated = condition.DateLastUpdated;
                    currCondition.IsDeleted = condition.IsDeleted;

                    unitOfWork.ConditionRepository.Update(currCondition);
                }
            }
        }
    }
}

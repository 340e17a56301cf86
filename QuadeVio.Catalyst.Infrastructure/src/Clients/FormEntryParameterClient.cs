/*
 * Synchronizes an organization's form entry parameters from the selective-sync API into the SQL
 * store and a Realm store. GetFormEntryParameterAsync fetches the list synchronously, loads the
 * stored parameters and passes both lists to SaveAndDeleteFormEntryParameter. That method inserts
 * live parameters that are not yet stored, updates live ones that are already stored, and removes
 * stored ones the API marks as deleted. UpdateFormEntryParameters writes each parameter to SQL
 * when a row exists and saves a Realm copy in every case. It works in slices of 500, and when one
 * slice fails it logs the error and still runs the next.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.RealmDomain.FormBuilder;
using QuadeVio.Catalyst.Shared;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class FormEntryParameterClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;

        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public FormEntryParameterClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }
        public void GetFormEntryParameterAsync(Guid organizationId, Guid userId, string token, long ticks)
        {
            try
            {
                // Same URL shape as the form entry sync, but the path ends in formentryparameters
                // and ticks is again sent as the updated parameter.
                var url = $"{ GlobalSetting.Instance.ApiEndPointUrl}{ baseUrl}/{organizationId}/formentryparameters?updated={ticks}";
                var apiFormEntryParameters = requestProvider.GetAsync<List<FormEntryParameterModel>>(url, token).GetAwaiter().GetResult();
                DebugLog("GetFormEntryParameterAsync", url, apiFormEntryParameters.Count, "Form Entry Parameter");

                var sqlFormEntryParameters = unitOfWork.FormEntryParameterRepository.GetFormEntryParameters(organizationId);
                SaveAndDeleteFormEntryParameter(apiFormEntryParameters, sqlFormEntryParameters);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so no failure reaches the caller.
                Log.Error(ex, $"Error syncing form entry paramters");
            }
        }

        private void SaveAndDeleteFormEntryParameter(List<FormEntryParameterModel> apiFormEntryParameters, IList<QuadeVio.Catalyst.Domain.FormEntryParameters> sqlFormEntryParameters)
        {
            // A null or empty API list changes nothing, and that includes no deletions.
            if (apiFormEntryParameters == null || apiFormEntryParameters.Count == 0) return;

            var eligibleFormEntryParameters = apiFormEntryParameters.Where(x => x.IsDeleted == false).ToList();
            var sqlFormEntryParameterIds = sqlFormEntryParameters.Select(x => x.Id).ToList();
            var apiFormEntryParameterIds = eligibleFormEntryParameters.Select(x => x.Id).ToList();

            // On the first sync for the organization, only non-deleted parameters are inserted,
            // and the method returns before any update or delete step.
            if (sqlFormEntryParameters.Count == 0)
            {
                InsertFormEntryParameter(eligibleFormEntryParameters);
                return;
            }

            // Example: stored {P1, P2}; API has P1 live, P3 live and P2 deleted. P3 is inserted
            // here, P1 goes to UpdateFormEntryParameters, and P2 is removed in the loop below.
            var formEntryParametersIdNotInSQL = apiFormEntryParameterIds.Except(sqlFormEntryParameterIds).ToList();
            var formEntryParameters = eligibleFormEntryParameters.Where(formEntryParameter => formEntryParametersIdNotInSQL.Contains(formEntryParameter.Id)).ToList();
            InsertFormEntryParameter(formEntryParameters);

            #region SaveOrUpdate Form Entry Parameters
            {
                var formEntryParameterIdsToUpdate = sqlFormEntryParameterIds.Intersect(apiFormEntryParameterIds).ToList();
                var originalFormEntryParameters = eligibleFormEntryParameters.Where(formEntryParameter => formEntryParameterIdsToUpdate.Contains(formEntryParameter.Id)).ToList();
                UpdateFormEntryParameters(originalFormEntryParameters);

                #region Delete Form Entry Parameters
                var deletedFormEntryParameters = apiFormEntryParameters.Where(x => x.IsDeleted == true).Select(x=>x.Id).ToList();
                // Deleted parameters are removed, not flagged. Each is deleted by id, and then any
                // record still found under the id's string form is deleted as well.
                foreach (var deletedFormEntryParameter in sqlFormEntryParameterIds.Intersect(deletedFormEntryParameters).ToList())
                {
                    unitOfWork.FormEntryParameterRepository.Delete(deletedFormEntryParameter);
                    var fer = unitOfWork.FormEntryParameterRepository.GetById(deletedFormEntryParameter.ToString());
                    if (fer != null)
                    {
                        unitOfWork.FormEntryParameterRepository.Delete(fer);
                    }
                }
                #endregion
            }
            #endregion
        }

        public void UpdateFormEntryParameters(List<FormEntryParameterModel> formEntryParameters)
        {
            // An empty list returns at once; otherwise the slices run as in the form entry update,
            // 500 items each.
            if (formEntryParameters.Count == 0) return;

            var totalCounts = formEntryParameters.Count();
            var batches = CalculateBatches(500, totalCounts);

            for (var i = 0; i < batches; i++)
            {
                try
                {
                    foreach (var formEntryParameter in formEntryParameters.Skip(500 * i).Take(500).ToList())
                    {
                        #region Sql
                        // The SQL row is looked up by Id through AppSingleton's session; when it
                        // is absent, only the Realm save below runs for this item.
                        var sqlGet = AppSingleton.Repository.Session.Get<QuadeVio.Catalyst.Domain.FormEntryParameters>(formEntryParameter.Id);
                        if (sqlGet != null)
                        {
                            // Only these four fields are refreshed in SQL; FormEntryId, FormId and
                            // FormAnswerTypeId keep their stored values.
                            sqlGet.DateLastUpdated = formEntryParameter.DateLastUpdated;
                            sqlGet.IsDeleted = formEntryParameter.IsDeleted;
                            sqlGet.Name = formEntryParameter.Name;
                            sqlGet.Value = formEntryParameter.Value;

                            unitOfWork.FormEntryParameterRepository.Update(sqlGet);
                        }
                        #endregion

                        #region Realm
                        // The Realm object is built from the full API model, including the ids
                        // that the SQL update leaves alone, and it is saved whether or not a SQL
                        // row was found.
                        var realmFormEntryParameter = new QuadeVio.Catalyst.RealmDomain.FormBuilder.FormEntryParameters(
                            formEntryParameter.Id,
                            formEntryParameter.FormEntryId,
                            formEntryParameter.FormId,
                            formEntryParameter.FormAnswerTypeId,
                            formEntryParameter.Name,
                            formEntryParameter.Value,
                            formEntryParameter.DateLastUpdated,
                            formEntryParameter.IsDeleted);

                        unitOfWork.FormEntryParameterRepository.Save(realmFormEntryParameter);
                        #endregion

                    }
                }
                catch(Exception ex)
                {
                    // Batch numbers in the log start at 1. An error abandons the rest of this
                    // slice, but the loop goes on to the next slice.
                    Log.Error(ex, $"Error updating form entry parameters batch {i + 1} of {batches}");
                }
                
            }
        }

        private void InsertFormEntryParameter(List<FormEntryParameterModel> formEntryParameters)
        {
            if (formEntryParameters.Count == 0) return;
            // Inserted as API models in one InsertBatch call.
            unitOfWork.FormEntryParameterRepository.InsertBatch(formEntryParameters);
        }
    }
}

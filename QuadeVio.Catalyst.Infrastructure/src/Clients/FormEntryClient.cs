/*
 * Pulls an organization's form entries from the selective-sync API and reconciles them with the
 * locally stored rows. GetFormEntriesAsync builds the request URL, waits synchronously for the
 * list, loads the stored rows for the same organization, and hands both lists to
 * SaveAndDeleteFormEntries. That method splits the API list by IsDeleted and by whether each id is
 * already stored. It sends new live entries to InsertFormEntries and stored ones to
 * UpdateFormEntries. Updates copy API fields onto rows read through AppSingleton's session, in
 * slices of 500.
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
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class FormEntryClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;

        /// <summary>
        /// Path prefix placed between the configured endpoint and the organization id when the
        /// request URL is built.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public FormEntryClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        public void GetFormEntriesAsync(Guid organizationId, string token, long ticks)
        {
            try
            {
                // The ticks value is sent as the updated query parameter; for ticks 0 the URL ends
                // in /formentries?updated=0.
                var url = $"{ GlobalSetting.Instance.ApiEndPointUrl}{ baseUrl}/{organizationId}/formentries?updated={ticks}";
                // Blocks on the async request, so the calling thread waits for the whole response
                // before anything is saved.
                var apiFormEntries = requestProvider.GetAsync<List<FormEntriesModel>>(url, token).GetAwaiter().GetResult();
                DebugLog("GetFormEntriesAsync", url, apiFormEntries.Count, "Form Entries");

                var sqlFormEntries = unitOfWork.FormEntryRepository.GetFormEntriesByOrgId(organizationId);
                SaveAndDeleteFormEntries(apiFormEntries, sqlFormEntries);

            }
            catch (Exception ex)
            {
                // Any failure, whether from the request or from a rethrown update error, is logged
                // here and not rethrown, so the caller cannot tell a failed sync from a successful
                // one.
                Log.Error(ex, $"Error syncing form entries");
            }
        }

        private void SaveAndDeleteFormEntries(List<FormEntriesModel> apiFormEntries, IList<FormEntries> sqlFormEntries)
        {
            // A null or empty API result leaves stored rows untouched: nothing is inserted,
            // updated or marked deleted.
            if (apiFormEntries == null || apiFormEntries.Count == 0) return;
            var eligibleFormEntries = apiFormEntries.Where(x => x.IsDeleted == false).ToList();
            var sqlFormEntryIds = sqlFormEntries.Select(x => x.FormEntryId).ToList();
            var apiFormEntryIds = eligibleFormEntries.Select(x => x.FormEntryId).ToList();

            // With no stored rows, every live entry is inserted and deleted ones are dropped,
            // since there is no row to mark.
            if (sqlFormEntries.Count == 0)
            {
                InsertFormEntries(eligibleFormEntries);
                return;
            }

            // Example: stored {A, B}; API has A live, C live and B deleted. C is inserted here, A
            // is updated below, and B is then updated with IsDeleted set.
            var formEntriesNotInSQL = apiFormEntryIds.Except(sqlFormEntryIds).ToList();
            var newFormEntries = eligibleFormEntries.Where(formentry => formEntriesNotInSQL.Contains(formentry.FormEntryId)).ToList();
            InsertFormEntries(newFormEntries);

            #region SaveOrUpdate Form Entries
            {
                var formEntryIdsToUpdate = sqlFormEntryIds.Intersect(apiFormEntryIds).ToList();
                var originalFormEntries = eligibleFormEntries.Where(formEntry => formEntryIdsToUpdate.Contains(formEntry.FormEntryId)).ToList();
                UpdateFormEntries(originalFormEntries);

                #region Save Deleted Form Entries
                // Deleted entries go through UpdateFormEntries instead of being removed, so the
                // stored row stays with the API's IsDeleted and DateDeleted values. Deleted ids
                // that were never stored are ignored.
                var deletedFormEntryIds = apiFormEntries.Where(x => x.IsDeleted == true).Select(x => x.FormEntryId).ToList();
                var formEntryIdsDeletedToUpdate = sqlFormEntryIds.Intersect(deletedFormEntryIds).ToList();
                var deletedFormEntries = apiFormEntries.Where(formEntry => formEntryIdsDeletedToUpdate.Contains(formEntry.FormEntryId)).ToList();
                UpdateFormEntries(deletedFormEntries);
                #endregion
            }
            #endregion
        }

        public void UpdateFormEntries(List<FormEntriesModel> formEntries)
        {
            // Slice i covers items 500*i through 500*i+499, with fewer items in the last slice;
            // the slice count comes from BaseClient's CalculateBatches.
            if (formEntries.Count == 0) return;

            var totalCounts = formEntries.Count();
            var batches = CalculateBatches(500, totalCounts);

            for (var i = 0; i < batches; i++)
            {
                try
                {
                    foreach (var formEntry in formEntries.Skip(500 * i).Take(500).ToList())
                    {
                        #region Sql
                        // Rows are read by FormEntryId through AppSingleton's session rather than
                        // the repository; an id with no row is skipped without notice.
                        var sqlGet = AppSingleton.Repository.Session.Get<FormEntries>(formEntry.FormEntryId);
                        if (sqlGet != null)
                        {
                            sqlGet.Type = formEntry.Type;
                            sqlGet.Text = formEntry.Text;
                            sqlGet.FormAnswerTypeId = formEntry.FormAnswerTypeId;
                            sqlGet.SortOrder = formEntry.SortOrder;
                            sqlGet.IsRequired = formEntry.IsRequired;
                            sqlGet.CustomEntryIdentifier = formEntry.CustomEntryIdentifier;
                            sqlGet.FormAnswerName = formEntry.FormAnswerName;
                            sqlGet.DateDeleted = formEntry.DateDeleted;
                            sqlGet.DateLastUpdated = formEntry.DateLastUpdated;
                            sqlGet.IsDeleted = formEntry.IsDeleted;
                            sqlGet.OrganizationId = formEntry.OrganizationId;

                            unitOfWork.FormEntryRepository.Update(sqlGet);
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    // The exception is rethrown after printing, so a failing slice stops the
                    // remaining slices and ends up in the catch in GetFormEntriesAsync.
                    Console.WriteLine("Exception " + ex.Message);
                    throw;
                }
            }
        }

        private void InsertFormEntries(List<FormEntriesModel> formEntries)
        {
            if (formEntries.Count == 0) return;
            // New entries are passed as API models in a single InsertBatch call.
            unitOfWork.FormEntryRepository.InsertBatch(formEntries);
        }
    }
}

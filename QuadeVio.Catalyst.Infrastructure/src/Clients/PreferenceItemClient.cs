/*
 * Fetches the preference items of one student case from the selective-sync API and writes them to
 * the SQL store only. GetPreferenceItemsAsync builds the preferenceitems URL, waits for the list,
 * and logs the count and timing. It then calls SaveSQL. SaveSQL deletes flagged items by id and
 * creates or updates the others. An exception at any step is tracked, logged and turned into a
 * false return.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Serilog;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using PreferenceItem = QuadeVio.Catalyst.Domain.Assessments.PreferenceItem;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// BaseClient supplies the logging and exception helpers and also receives the unit of work.
    /// </summary>
    public class PreferenceItemClient : BaseClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IAuthTokenService authTokenService;
        private readonly IUnitOfWork unitOfWork;

        /// <summary>
        /// Prefix joined with ApiEndPointUrl and
        /// /{organizationId}/student/{studentCaseId}/preferenceitems?updated={ticks}.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public PreferenceItemClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;

        }

        /// <summary>
        /// Returns true after SaveSQL finishes; a null response throws at preferenceItems.Count and
        /// returns false.
        /// </summary>
        public async Task<bool> GetPreferenceItemsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();

                var authToken = await authTokenService.GetToken();
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/preferenceitems?updated={ticks}";
                var preferenceItems = requestProvider.GetAsync<System.Collections.Generic.List<PreferenceItemModel>>(apiUrl, authToken).GetAwaiter().GetResult();

                watch.Stop();
                DebugLog("GetPreferenceItemsAsync", apiUrl, preferenceItems.Count, "PreferenceI tems");
                HttpCallLog("GetPreferenceItemsAsync", watch.Elapsed, organizationId, studentCaseId);

                SaveSQL(preferenceItems);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetPreferenceItemsAsync");

                string msg = "Error syncing preference items";
                Log.Error(ex, msg);
                return false;
            }
        }


        /// <summary>
        /// Items marked IsDeleted are deleted by PreferenceItemId with no lookup. Others are looked
        /// up in the session to decide between Create and Update.
        /// </summary>
        private void SaveSQL(System.Collections.Generic.List<PreferenceItemModel> preferenceItems)
        {
            if (preferenceItems == null)
                return;

   
            foreach (var p in preferenceItems)
            {
                if (p.IsDeleted)
                {
                    unitOfWork.PreferenceItemRepository.Delete(p.PreferenceItemId);
                }
                else
                {
                    var dbEntry = AppSingleton.Repository.Session.Get<PreferenceItem>(p.PreferenceItemId);
                    if (dbEntry == null)
                    {
                        // A new item is linked to its parent through PreferenceId and to the
                        // student through StudentCaseId, both copied from the model.
                        var p1 = new PreferenceItem()
                        {
                            PreferenceItemId = p.PreferenceItemId,
                            PreferenceId = p.PreferenceId,
                            StudentCaseId = p.StudentCaseId,
                            Name = p.Name,
                            IsDeleted = p.IsDeleted,
                            DateLastUpdated = p.DateLastUpdated
                        };

                        unitOfWork.PreferenceItemRepository.Create(p1);
                    }
                    else
                    {
                        // Only the name, deleted flag and timestamp change on update; PreferenceId
                        // and StudentCaseId stay as first stored, so moving an item to another
                        // preference is not reflected.
                        dbEntry.Name = p.Name;
                        dbEntry.IsDeleted = p.IsDeleted;
                        dbEntry.DateLastUpdated = p.DateLastUpdated;
                        unitOfWork.PreferenceItemRepository.Update(dbEntry);
                    }
                }
            }


        }
    }
}

/*
 * Downloads the behavior antecedents of one student case from the selective-sync endpoint and
 * applies them to both local stores. GetAntecedentsAsync gets a token, times the token fetch and
 * the request with a stopwatch, logs the count and elapsed time, then writes SQL before Realm. In
 * both stores, an item flagged IsDeleted removes the local record, and any other item is created
 * or updated by its Id. Failures go to TrackException and the log and make the method return
 * false.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using AntecedentModel = QuadeVio.Catalyst.Models.Read.AntecedentModel;
using RealmAntecedent = QuadeVio.Catalyst.RealmDomain.Antecedent;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class AntecedentClient : BaseClient
    {
        IRequestProvider requestProvider;
        IAuthTokenService authTokenService;
        IUnitOfWork unitOfWork;

        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public AntecedentClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// The token comes from the auth token service rather than from the caller, and the method
        /// returns true only after both saves complete.
        /// </summary>
        public async Task<bool> GetAntecedentsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();

                string token = await authTokenService.GetToken();

                string uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/behaviorantecedents?updated={ticks}";
                var data = requestProvider.GetAsync<List<AntecedentModel>>(uri, token).GetAwaiter().GetResult();

                // The measured time covers the token fetch and the HTTP request, but not the
                // saves.
                watch.Stop();

                DebugLog("GetAntecedentsAsync", uri, data.Count, "Antecedents");
                HttpCallLog("GetAntecedentsAsync", watch.Elapsed, organizationId, studentCaseId);
                // SQL is written before Realm, so an exception in SQL skips the Realm write.
                SaveSQL(data);
                SaveRealm(data);

                return true;
            }
            catch (Exception ex)
            {
                // The exception is tracked before it is written to the log.
                TrackException(ex, "GetAntecedentsAsync");
                string message = "Error syncing antecedents";
                Log.Error(ex, message);
                return false;
            }
        }

        private void SaveRealm(List<AntecedentModel> antecedents)
        {
            if (antecedents == null)
                return;

            foreach (var item in antecedents)
            {
                string realmId = item.Id.ToString();
                // Deleted items are never saved to Realm, and a deletion with no local record is
                // ignored.
                if (item.IsDeleted)
                {
                    //If it is locally available then delete it other wise do nothing.

                    var localAntecedent = unitOfWork.AntecedentRepository.GetById(realmId);
                    if (localAntecedent != null)
                        unitOfWork.AntecedentRepository.Delete(localAntecedent);
                }
                else
                {
                    // Every antecedent that is not deleted is passed to Save whole, whether or not
                    // a local copy exists.
                    RealmAntecedent realmAntecedent = new RealmAntecedent(item.Id, item.StudentCaseId, item.Name, item.Definition, item.IsDeleted, item.Archived);
                    unitOfWork.AntecedentRepository.Save(realmAntecedent);
                }
            }
        }

        private void SaveSQL(List<AntecedentModel> antecedents)
        {
            if (antecedents == null)
                return;

            foreach (var item in antecedents)
            {
                if (item.IsDeleted)
                {
                    // Deletion is requested by Id without first looking up the row.
                    unitOfWork.AntecedentRepository.Delete(item.Id);
                }
                else
                {

                    // The Id lookup decides between inserting a new row and updating the existing
                    // one.
                    var antecedent = AppSingleton.Repository.Session.Get<Antecedent>(item.Id);
                    if (antecedent == null)
                    {

                        var antec = new Antecedent()
                        {
                            Id = item.Id,
                            StudentCaseId = item.StudentCaseId,
                            Name = item.Name,
                            Definition = item.Definition,
                            IsDeleted = item.IsDeleted,
                            Archived = item.Archived
                        };
                        unitOfWork.AntecedentRepository.Create(antec);
                    }
                    else
                    {
                        // Id and StudentCaseId stay as stored, and only the name, definition and
                        // flags are refreshed.
                        antecedent.Name = item.Name;
                        antecedent.Definition = item.Definition;
                        antecedent.IsDeleted = item.IsDeleted;
                        antecedent.Archived = item.Archived;
                        unitOfWork.AntecedentRepository.Update(antecedent);
                    }
                }
            }
        }
    }
}

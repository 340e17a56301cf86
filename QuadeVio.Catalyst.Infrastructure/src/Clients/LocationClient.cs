/*
 * Syncs the behavior locations of one student case from the selective-sync API into the SQL and
 * Realm stores held by the unit of work. GetLocationsAsync builds the behaviorlocations URL and
 * awaits the request, logs how many items came back and how long it took, then calls SaveSQL and
 * SaveRealm in that order. Both saves key records on the model's Id. A record flagged IsDeleted is
 * removed, and any other record is created or overwritten. Any exception is tracked and logged and
 * the method returns false.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Crashes = Microsoft.AppCenter.Crashes.Crashes;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Shared;
using Serilog;
using Location = QuadeVio.Catalyst.Domain.Location;
using RealmLocation = QuadeVio.Catalyst.RealmDomain.Location;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    /// <summary>
    /// The DebugLog, HttpCallLog and TrackException calls resolve to BaseClient, which also
    /// receives the unit of work.
    /// </summary>
    public class LocationClient : BaseClient
    {
        private readonly IRequestProvider requestProvider;
        private readonly IUnitOfWork unitOfWork;
        private readonly IAuthTokenService authTokenService;

        /// <summary>
        /// Combined with ApiEndPointUrl and
        /// /{organizationId}/student/{studentCaseId}/behaviorlocations?updated={ticks} to form the
        /// request URL.
        /// </summary>
        private const string baseUrl = "/v1/selectivesyncv2/organization";

        public LocationClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;

        }

        /// <summary>
        /// Returns true when the fetch and both saves complete; a null response fails at
        /// locations.Count and returns false.
        /// </summary>
        public async Task<bool> GetLocationsAsync(Guid organizationId, Guid studentCaseId, long ticks)
        {
            try
            {
                var watch = new Stopwatch();
                watch.Start();

                var authToken = await authTokenService.GetToken();
                string apiUrl = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/student/{studentCaseId}/behaviorlocations?updated={ticks}";
                var locations = await requestProvider.GetAsync<System.Collections.Generic.List<LocationModel>>(apiUrl, authToken);

                watch.Stop();
                DebugLog("GetLocationsAsync", apiUrl, locations.Count, "Locations");
                HttpCallLog("GetLocationsAsync", watch.Elapsed, organizationId, studentCaseId);

                // SaveRealm runs only after SaveSQL finishes without throwing.
                SaveSQL(locations);
                SaveRealm(locations);

                return true;
            }
            catch (Exception ex)
            {
                TrackException(ex, "GetLocationsAsync");

                string msg = "Error syncing locations";
                Log.Error(ex, msg);
                return false;
            }
        }

        /// <summary>
        /// A deleted record is looked up by Id.ToString() and removed only if present. Any other
        /// record is rebuilt with its IsDeleted and Archived flags and handed to Save without a
        /// prior lookup.
        /// </summary>
        private void SaveRealm(System.Collections.Generic.List<LocationModel> locations)
        {
            if (locations == null)
                return;

            foreach (var l in locations)
            {
                var id = l.Id.ToString();

                if (l.IsDeleted)
                {
                    RealmLocation t = unitOfWork.LocationRepository.GetById(id);
                    if (t != null)
                        unitOfWork.LocationRepository.Delete(t);
                }
                else
                {
                    RealmLocation l1 = new RealmLocation(l.Id,
                                                                l.StudentCaseId,
                                                                l.Name,
                                                                l.Definition,
                                                                l.IsDeleted,
                                                                l.Archived);

                    unitOfWork.LocationRepository.Save(l1);
                }
            }
        }

        /// <summary>
        /// The session lookup by Id decides between Create for an unseen location and Update for
        /// one already stored. Deleted records skip the lookup and are deleted by Id.
        /// </summary>
        private void SaveSQL(System.Collections.Generic.List<LocationModel> locations)
        {
            if (locations == null)
                return;

            foreach (var l in locations)
            {
                if (l.IsDeleted)
                {
                    unitOfWork.LocationRepository.Delete(l.Id);
                }
                else
                {
                    var dbEntry = AppSingleton.Repository.Session.Get<Location>(l.Id);
                    if (dbEntry == null)
                    {
                        var l1 = new Location
                        {
                            Id = l.Id,
                            StudentCaseId = l.StudentCaseId,
                            Name = l.Name,
                            Definition = l.Definition,
                            IsDeleted = l.IsDeleted,
                            Archived = l.Archived
                        };

                        unitOfWork.LocationRepository.Create(l1);
                    }
                    else
                    {
                        // Id and StudentCaseId are not reassigned; only the name, definition and
                        // the two flags change.
                        dbEntry.Name = l.Name;
                        dbEntry.Definition = l.Definition;
                        dbEntry.IsDeleted = l.IsDeleted;
                        dbEntry.Archived = l.Archived;
                        unitOfWork.LocationRepository.Update(dbEntry);
                    }
                }
            }


        }
    }
}

/*
 * Pulls one user's security policies for an organization from the selective sync API and writes
 * them to two local stores: the SQL store first, then the Realm store, both through the unit of
 * work's security policy repository. GetSecurityPolciesAsync builds the URL from the global API
 * endpoint and blocks on the request. It takes a token from its caller and does not fetch one
 * itself. The two save methods handle deletions differently: SQL removes deleted policies, while
 * Realm keeps them with their deleted flag set.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Shared;
using Serilog;
using System;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class SecurityPolicyClient : BaseClient, ISecurityPolicyClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        /// <summary>
        /// Carries no trailing slash, because the method appends "/{organizationId}/user/...".
        /// </summary>
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public SecurityPolicyClient(IRequestProvider requestProvider,
                                    IUnitOfWork unitOfWork,
                                    IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// Despite its name, this runs synchronously and blocks until the request and both saves
        /// finish. Any exception, whether from the request or from either store, is logged and
        /// returned as false, so the result does not show which step failed.
        /// </summary>
        public bool GetSecurityPolciesAsync(Guid organizationId, Guid userId, string token, long ticks)
        {
            try
            {
                string uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/user/{userId}/securitypolicies?updated={ticks}";

                var securityPolicies = requestProvider.GetAsync<System.Collections.Generic.List<SecurityPolicyModel>>(uri, token).GetAwaiter().GetResult();

                // A null response throws here at Count, before either save runs, and ends in the
                // catch.
                DebugLog("GetSecurityPoliciesAsync",uri,securityPolicies.Count, "Policies");

                // Order matters: if SaveSQL throws partway, SaveRealm runs for no policy at all,
                // and the SQL writes already made stay in place.
                SaveSQL(securityPolicies);
                SaveRealm(securityPolicies);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing security policies");
                return false;
            }
        }

        private void SaveSQL(System.Collections.Generic.List<SecurityPolicyModel> policies)
        {
            if (policies == null)
                return;

            foreach (var policy in policies)
            {
                if (policy.IsDeleted)
                {
                    // Deletion goes straight to the repository by id, with no lookup first.
                    unitOfWork.SecurityPolicyRepository.Delete(policy.Id);
                }
                else
                {
                    // The lookup goes through the application-wide session, while every write goes
                    // through this client's unit of work.
                    var p = AppSingleton.Repository.Session.Get<Domain.SecurityPolicy>(policy.Id);

                    if (p == null)
                    {
                        var savePolicy = new Domain.SecurityPolicy
                        {
                            StudentCaseId = policy.StudentCaseId,
                            BatchKey = policy.BatchKey,
                            IsDeleted = policy.IsDeleted,
                            OrganizationId = policy.OrganizationId,
                            PortalUserId = policy.PortalUserId
                        };
                        unitOfWork.SecurityPolicyRepository.Create(savePolicy);
                    }
                    else
                    {
                        // Only BatchKey and the flag are refreshed, and the other stored fields
                        // keep their values. This branch runs only for policies that are not
                        // deleted, so IsDeleted is always set to false here.
                        p.BatchKey = policy.BatchKey;
                        p.IsDeleted = policy.IsDeleted;
                        unitOfWork.SecurityPolicyRepository.Update(p);
                    }
                }
            }
        }

        private void SaveRealm(System.Collections.Generic.List<SecurityPolicyModel> policies)
        {
            if (policies == null)
                return;

            foreach (var policy in policies)
            {

                // Every policy is saved here with its flag, including deleted ones, so Realm keeps
                // a deleted policy rather than removing it.
                var savePolicy = new RealmDomain.SecurityPolicy(
                    id: policy.Id,
                    studentCaseId: policy.StudentCaseId,
                    userId: policy.PortalUserId,
                    organizationId: policy.OrganizationId,
                    isDeleted: policy.IsDeleted,
                    batchKey: policy.BatchKey
                );
                unitOfWork.SecurityPolicyRepository.Save(savePolicy);

            }
        }
    }
}

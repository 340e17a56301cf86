/*
 * Pulls the organization's form definitions changed since a tick value and mirrors them locally.
 * GetFormsAsync runs synchronously with a caller-supplied token; it returns true when fetch and
 * save finish and false after logging any exception. SaveSQL deletes forms flagged deleted by
 * FormId and creates or updates the rest. Rows are looked up through
 * AppSingleton.Repository.Session and written through FormsRepository.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain.FormBuilder;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class FormClient : BaseClient
    {
        private IRequestProvider requestProvider;
        /// <summary>
        /// Hides BaseClient's unitOfWork field; both are set to the same instance in the
        /// constructor.
        /// </summary>
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public FormClient(IRequestProvider requestProvider, IUnitOfWork unitOfWork, IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// ticks goes into the updated query value; unlike the per-student clients, no timing is
        /// measured or logged here.
        /// </summary>
        public bool GetFormsAsync(Guid organizationId, string token, long ticks)
        {
            try
            {
                string url = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/forms?updated={ticks}";
                var forms = requestProvider.GetAsync<List<FormsModel>>(url, token).GetAwaiter().GetResult();

                DebugLog("GetFormsAsync", url, forms.Count, "Forms");
                SaveSQL(forms);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing forms");
                return false;
            }
        }

        /// <summary>
        /// Null input does nothing; forms are handled in list order, so a repeated FormId ends in
        /// the state of its last entry.
        /// </summary>
        private void SaveSQL(List<FormsModel> formsModels)
        {
            if(formsModels == null)
            {
                return;
            }

            foreach (FormsModel formModel in formsModels)
            {
                var formId = formModel.FormId;

                if (formModel.IsDeleted)
                {
                    unitOfWork.FormsRepository.Delete(formId);
                    continue;
                }

                // The lookup goes through the app-wide session, while creates and updates go
                // through FormsRepository.
                var currForm = AppSingleton.Repository.Session.Get<Forms>(formId);

                if (currForm == null)
                {
                    var forms = new Forms
                    {
                        FormId = formId,
                        Name = formModel.Name,
                        OrganizationId = formModel.OrganizationId,
                        DateLastUpdated = formModel.DateLastUpdated,
                        IsDeleted = formModel.IsDeleted,
                        IsPublished = formModel.IsPublished,
                        SecurityGroupsWithAccess = formModel.SecurityGroupsWithAccess,
                    };
                    unitOfWork.FormsRepository.Create(forms);
                }
                else
                {
                    // FormId and OrganizationId keep their stored values; the other fields,
                    // including SecurityGroupsWithAccess, take the server's values, and IsDeleted
                    // is always false here.
                    currForm.Name = formModel.Name;
                    currForm.DateLastUpdated = formModel.DateLastUpdated;
                    currForm.IsPublished = formModel.IsPublished;
                    currForm.IsDeleted = formModel.IsDeleted;
                    currForm.SecurityGroupsWithAccess = formModel.SecurityGroupsWithAccess;
                    unitOfWork.FormsRepository.Update(currForm);
                }
            }
        }
    }
}

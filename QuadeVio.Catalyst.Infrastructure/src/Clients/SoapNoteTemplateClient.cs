/*
 * Fetches an organization's SOAP note templates and writes every one to the SQL store and then to
 * the Realm store. GetTemplateAsync receives its token from the caller, blocks on the request,
 * logs the count, and calls SaveSQL before SaveRealm. Neither save branches on deletion: deleted
 * and archived templates are stored with their flags set. Errors are only logged, and nothing is
 * returned.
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
    public class SoapNoteTemplateClient : BaseClient
    {
        private IRequestProvider requestProvider;
        private IUnitOfWork unitOfWork;
        private IAuthTokenService authTokenService;
        const string baseUrl = "/v1/selectivesyncv2/organization";

        public SoapNoteTemplateClient(IRequestProvider requestProvider,
                                      IUnitOfWork unitOfWork,
                                      IAuthTokenService authTokenService) : base(unitOfWork)
        {
            this.requestProvider = requestProvider;
            this.unitOfWork = unitOfWork;
            this.authTokenService = authTokenService;
        }

        /// <summary>
        /// Despite its name, it is synchronous and returns void. A failure is logged and swallowed,
        /// so the caller cannot tell whether templates were synced, and no exception tracking
        /// happens here.
        /// </summary>
        public void GetTemplateAsync(Guid organizationId, string token, long ticks)
        {
            try
            {
                // Templates are scoped to the organization only, with no student or user segment.
                string uri = $"{GlobalSetting.Instance.ApiEndPointUrl}{baseUrl}/{organizationId}/soapnotetemplates?updated={ticks}";

                var templates = requestProvider.GetAsync<System.Collections.Generic.List<SoapNoteTemplateModel>>(uri, token).GetAwaiter().GetResult();

                // A null list throws at Count and goes to the catch, so neither store is written.
                DebugLog("GetTemplateAsync", uri, templates.Count, "Templates");

                SaveSQL(templates);
                SaveRealm(templates);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error syncing soapnote templates");
            }
        }

        void SaveRealm(System.Collections.Generic.List<SoapNoteTemplateModel> templates)
        {
            if (templates == null)
                return;

            foreach (var item in templates)
            {
                // Every template is saved whatever its flags, so Realm keeps deleted and archived
                // templates as records.
                var savingItem = new RealmDomain.SoapNoteTemplates(
                    soapNoteTemplateId: item.SoapNoteTemplateId,
                    organizationId: item.OrganizationId,
                    formId: item.FormId,
                    name: item.Name,
                    isDeleted: item.IsDeleted,
                        isArchived: item.IsArchived
                );
                unitOfWork.SoapNoteTemplateRepository.Save(savingItem);
            }
        }

        void SaveSQL(System.Collections.Generic.List<SoapNoteTemplateModel> templates)
        {
            if (templates == null)
                return;

            foreach (var item in templates)
            {
                // The lookup only decides between Create and Update. The found row itself is never
                // modified.
                var exist = AppSingleton.Repository.Session.Get<Domain.SoapNoteTemplates>(item.SoapNoteTemplateId);
                // A fresh object with all six fields is built for every template, so an update
                // writes the server's full values rather than patching the stored row.
                var savinItem = new Domain.SoapNoteTemplates
                {
                    SoapNoteTemplateId = item.SoapNoteTemplateId,
                    OrganizationId = item.OrganizationId,
                    FormId = item.FormId,
                    Name = item.Name,
                    IsDeleted = item.IsDeleted,
                    IsArchived = item.IsArchived
                };
                if (exist == null)
                {
                    unitOfWork.SoapNoteTemplateRepository.Create(savinItem);
                }
                else
                {
                    unitOfWork.SoapNoteTemplateRepository.Update(savinItem);
                }
            }
        }
    }
}

/*
 * Fetches the responses to one form for a student case from the v3 API and returns them newest
 * first, preceded by an empty placeholder entry. Errors are logged and turned into an empty list.
 */
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Models.Read;
using QuadeVio.Catalyst.Shared;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace QuadeVio.Catalyst.Infrastructure.Clients
{
    public class FormResponseClient : IFormResponseClient
    {
        private IRequestProvider requestProvider;
        private IAuthTokenService authTokenService;

        private const string baseUrl = "/v3/formresponses/form/";

        public FormResponseClient(IAuthTokenService authTokenService, IRequestProvider requestProvider)
        {
            this.authTokenService = authTokenService;
            this.requestProvider = requestProvider;
        }

        public async Task<List<FormResponseModel>> GetFormResponses(Guid formId, Guid studentCaseId)
        {
            try
            {
                var token = await authTokenService.GetToken();
                // baseUrl already ends with a slash, so the form id follows it directly, giving
                // .../v3/formresponses/form/{formId}/student/{studentCaseId}.
                var url = $"{ GlobalSetting.Instance.ApiEndPointUrl}{ baseUrl}{formId}/student/{studentCaseId}";
                var data = requestProvider.GetAsync<List<FormResponseModel>>(url, token).GetAwaiter().GetResult();

                if (data != null)
                {
                    var list = new List<FormResponseModel>();
                    // When data arrives, the first element is a blank FormResponseModel. A reply
                    // with three responses returns four items: the blank one, then the three
                    // sorted by ResponseTimeStampUtc descending.
                    list.Add(new FormResponseModel());
                    if (data != null)
                    {
                        list.AddRange(data.ToList().OrderByDescending(x => x.ResponseTimeStampUtc).ToList());
                    }
                    return list;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"Error syncing form responses");
            }

            // A null reply or an error gives an empty list with no placeholder, while a successful
            // call always has at least one item.
            return new List<FormResponseModel>();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.V1.RESTClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace QuadeVio.Catalyst.Infrastructure.V1.Network
{
    /// <summary>
    /// An implementation of IRemoteAPI that retrieves data from a remote server.
    /// </summary>
    public class RemoteAPI : IRemoteAPI
    {
        /// <summary>
        /// Instance of IRestClient used for services interactioned
        /// </summary>
        private IRestClient restClient;

        /// <summary>
        /// The organization code network credentials.
        /// </summary>
        private string username;

        /// <summary>
        /// The unique Device id network credential.
        /// </summary>
        private string password;

        /// <summary>
        /// HTTP Basic authorization credentials provided to services where required.
        /// </summary>
        private string authHeader;

        /// <summary>
        /// Http client to use when needed;
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// Initializes a new instance of the RemoteAPI class.
        /// </summary>
        public RemoteAPI()
        {
            this.restClient = new RestClient(AppSingleton.ServerAddress);
            this.httpClient = new HttpClient();
        }

        public RemoteAPI(IRestClient client)
        {
            this.restClient = client;
            this.httpClient = new HttpClient();
        }

        /// <summary>
        /// Set the username that will be used for subsequent request authentication.
        /// </summary>
        /// <param name="user">User name (organization code).</param>
        /// <param name="pass">Password (Unique Identifier of device).</param>
        public void SetCredentials(string user, string pass)
        {
            this.restClient.Authenticator = new HttpBasicAuthenticator(user, pass);
            this.username = user;
            this.password = pass;
            var bytes = System.Text.Encoding.UTF8.GetBytes($"{username}:{password}");
            var base64 = System.Convert.ToBase64String(bytes);
            this.authHeader = $"Basic {base64}";
        }

        private void SetCommonHeaders(RestRequest request)
        {
            DeviceInfo info = AppSingleton.Instance.DeviceInfo;
            request.AddParameter("UniqueIdentifier", info.UniqueIdentifier);
            request.AddParameter("Manufacturer", info.Manufacturer);
            request.AddParameter("Version", info.CatalystVersion.ToString());
        }

        private void SetDeviceInfoHeader(RestRequest request)
        {
            DeviceInfo info = AppSingleton.Instance.DeviceInfo;
            request.AddHeader("Version", info.CatalystVersion.ToString());
            request.AddHeader("IOSVersion", info.OSVersion);
            request.AddHeader("IOSModel", info.Model);
            request.AddHeader("Name", info.Name);
            request.AddHeader("Manufacturer", info.Manufacturer);
            request.AddHeader("Platform", info.PlatformName);
            request.AddHeader("SdkVersion", info.SDKVersion.ToString());

            request.AddHeader("CanMakeCalls", info.CanMakeCalls.ToString());
            request.AddHeader("AllocatedHeap", info.AllocatedHeap.ToString());
            request.AddHeader("AvailableHeap", info.AvailableHeap.ToString());
            request.AddHeader("FreeHeap", info.FreeHeap.ToString());

            request.AddHeader("Density", info.Density.ToString());
            request.AddHeader("DensityDpi", info.DensityDpi);
            request.AddHeader("UniqueIdentifier", info.UniqueIdentifier);
            request.AddHeader("WidthPixels", info.WidthPixels.ToString());
            request.AddHeader("HeightPixels", info.HeightPixels.ToString());
            request.AddHeader("NavBarHeightPixels", info.NavBarHeightPixels.ToString());
            request.AddHeader("StatusBarHeightPixels", info.StatusBarHeightPixels.ToString());
        }

        /// <summary>
        /// Returns the connectivity status of the remote device.
        /// </summary>
        /// <returns>Returns an indication of the devices connectivity to the resource.</returns>
        public ConnectionState GetConnectionState()
        {
            if (ConnectionChecker.CanConnectToUrl(AppSingleton.ServerAddress + "/FetchEndpoint/CheckConnection"))
                return ConnectionState.ServerIsUp;
            if (!ConnectionChecker.CanConnectToUrl("https://www.google.com"))
                return ConnectionState.NoConnectionAvailable;
            return ConnectionState.ConnectionButNoServer;
        }

        /// <summary>
        /// Get the organization data from the remote server.
        /// </summary>
        public APIResult<JsonResult> GetOrganization()
        {
            try
            {
                var request = new RestRequest(HttpMethod.Get);
                request.Resource = string.Format("organizations");
                return ExecuteApiResult<JsonResult>(request);
            }
            catch (Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e, $"Exception {e.GetType()} when getting origanization data from remote:\n{e.Message}");
                throw;
            }
        }

        private APIResult<T> ExecuteApiResult<T>(RestRequest request)
        {
            try
            {
                SetCommonHeaders(request);
                var response = restClient.Execute<T>(request);
                return new APIResult<T>(response.StatusCode, response.Data);
            }
            catch(Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e, $"Exception {e.GetType()} when executing API results {request.ToString()}:\n{e.Message}");
                throw;
            }
        }

        private T Execute<T>(RestRequest request)
        {
            try
            {
                SetCommonHeaders(request);
                var response = restClient.Execute<T>(request);

                if (restClient.LastException != null)
                {
                    AppSingleton.Instance.LogError(restClient.LastException);
                }
                return response.Data;
            }
            catch(Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e,$"Exception {e.GetType()} when executing request {request.ToString()}\n{e.Message}");
                throw;
            }

        }
        /// <summary>
        /// Register a new device with the server.
        /// </summary>
        /// <param name="organizationId">The Guid of the organization to which the device is being registered.</param>
        /// <param name="siteId">The site to which the device is being registered. This param is optional.</param>
        /// <param name="uniqueIdentifier">The unique identifier of the device.</param>
        public JsonResult RegisterNewDevice(Guid organizationId, Guid? siteId, string uniqueIdentifier)
        {
            try
            {
                DeviceInfo info = AppSingleton.Instance.DeviceInfo;

                var request = new RestRequest(HttpMethod.Post);
                request.Resource = string.Format("organizations/{0}/devices", organizationId);
                request.AddParameter("uuid", uniqueIdentifier);
                request.AddParameter("name", info.Name);
                request.AddParameter("siteId", siteId);

                return Execute<JsonResult>(request);
            }
            catch(Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e,$"Exception {e.GetType()} when registering new device for organization {organizationId}:\n{e.Message}");
                throw;
            }

        }

        public JsonResult RegisterDeviceDetails(Guid organizationId)
        {
            try
            {
                DeviceInfo info = AppSingleton.Instance.DeviceInfo;

                var request = new RestRequest(HttpMethod.Post);
                SetDeviceInfoHeader(request);
                request.Resource = string.Format("organizations/{0}/devicedetails", organizationId);
                request.AddParameter("uuid", info.UniqueIdentifier);

                return Execute<JsonResult>(request);
            }
            catch(Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e, $"Exception {e.GetType()} when registering new device for organization {AppSingleton.Instance.CurrentOrganizationId}:\n{e.Message}");
                throw;
            }
        }

        /// <summary>
        /// Downloads the database from the server.
        /// </summary>
        /// <param name="organizationId">The Guid of the organization to which this device is registered.</param>
        /// <param name="siteId">The ID of the site to which this device is registered. This param is optional.</param>
        /// <param name="studentCases">The students whose data should be downloaded. This param is optional.</param>
        public void DownloadDatabase(Guid organizationId, Guid? siteId=null, Guid[] studentCases = null)
        {
            try
            {
                if(studentCases != null)
                {
                    DownloadStudentDatabase(organizationId, studentCases);
                }
                else if(siteId != null)
                {
                    DownloadSiteDatabase(organizationId,(Guid)siteId);
                }
            }
            catch(Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e, $"Exception {e.GetType()} when downloading database for organization {organizationId}:\n{e.Message}");
                throw;
            }
        }

        private void DownloadSiteDatabase(Guid organizationId, Guid siteId)
        {
            try
            {
                var authResource = $"organizations/{organizationId}/Sites/{siteId}/InitialDatabaseCompressed";

                using (var client = new HttpClient())
                {
                    client.Timeout = new TimeSpan(0, 0, 10, 0);
                    client.DefaultRequestHeaders.Add("Authorization", this.authHeader);
                    var uri = restClient.FetchUrl() + authResource;
                    Platform.Console.WriteLine(uri);
                    Platform.Console.WriteLine(Paths.LocalDatabase);
                    var streamAwaiter = client.GetStreamAsync(uri);
                    using (var stream = new MemoryStream())
                    {
                        using (var remoteStream = streamAwaiter.Result)
                        {
                            remoteStream.CopyTo(stream);
                        }
                        stream.Position = 0;
                        Platform.Console.WriteLine("Stream Length:" + stream.Length);
                        Platform.FileSystem.DeleteFile(Paths.LocalDatabase);
                        Platform.FileSystem.WriteCompressedStreamToFile(stream, Paths.LocalDatabase);
                    }
                }
            }
            catch (Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e, $"Exception {e.GetType()} when downloading site database for organization {organizationId}, site {siteId}:\n{e.Message}");
                throw;
            }

            
        }

        private void DownloadStudentDatabase(Guid organizationId, Guid[] studentCases)
        {
            try
            {
                var authResource = $"organizations/{organizationId}/DatabaseForSelectedStudents";

                using (var client = new HttpClient())
                {
                    client.Timeout = new TimeSpan(0, 0, 10, 0);
                    client.DefaultRequestHeaders.Add("Authorization", this.authHeader);
                    var uri = restClient.FetchUrl() + authResource;
                    Platform.Console.WriteLine(uri);
                    Platform.Console.WriteLine(Paths.LocalDatabase);
                    var data = new { studentIds = studentCases };
                    var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");

                    var responseAwaiter = client.PostAsync(uri, content);
                    using (var response = responseAwaiter.Result)
                    {
                        response.EnsureSuccessStatusCode();
                        var streamAwaiter = response.Content.ReadAsStreamAsync();
                        using (var stream = streamAwaiter.Result)
                        {
                            Platform.Console.WriteLine("Stream Lenght:" + stream.Length);
                            Platform.FileSystem.DeleteFile(Paths.LocalDatabase);
                            Platform.FileSystem.WriteCompressedStreamToFile(stream, Paths.LocalDatabase);
                        }
                    }
                }

            }
            catch (Exception e)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(e, $"Exception {e.GetType()} when downloading student database for organization {organizationId}:\n{e.Message}");
                throw;
            }
        }

        /// <summary>
        /// Gets the new shared access strings for a container.
        /// </summary>
        /// <param name="studentIds"></param>
        /// <param name="containerName"></param>
        /// <returns></returns>
        /// <exception cref="Exception">Thrown if the server didn't respond as expected.</exception>
        public async Task<Dictionary<Guid, string>> GetSASForContainer(Guid[] studentIds, string containerName)
        {
            // This is needed so our backend devs can see traffic through the middleware
            Platform.Console.WriteLine("QA Note: students/azureAccess called");
            DeviceInfo info = AppSingleton.Instance.DeviceInfo;

            var request = new JObject();
            request.Add("Container", containerName);

            // Create the request object's student-id list
            var studentsList = new JArray();
            foreach (var id in studentIds)
            {
                studentsList.Add(id);
            }
            request.Add("Students", studentsList);

            // Add the data to the HTTP request
            var url = restClient.FetchUrl();
            var httpRequest = new HttpRequestMessage()
            {
                RequestUri = new Uri(url + "students/azureAccess"),
                Method = HttpMethod.Post,
                Content = new StringContent(request.ToString(), Encoding.UTF8, "application/json")
            };
            httpRequest.Headers.Add(HttpRequestHeader.Authorization.ToString(), this.authHeader);
            httpRequest.Headers.Add("UniqueIdentifier", info.UniqueIdentifier);
            httpRequest.Headers.Add("Version", info.CatalystVersion.ToString());
            httpRequest.Headers.Add("Manufacturer", info.Manufacturer);

            var httpResult = await this.httpClient.SendAsync(httpRequest);
            if (!httpResult.IsSuccessStatusCode)
            {
                throw new Exception("Unexpected server response code from /v3/students/azureAccess: " + httpResult.StatusCode.ToString() + " " + httpResult.ReasonPhrase);
            }

            var response = JObject.Parse(await httpResult.Content.ReadAsStringAsync());
            return response["Tokens"].ToObject<Dictionary<Guid, string>>();
        }

        /// <summary>
        /// Gets the future SAS strings for student documents.
        /// </summary>
        /// <param name="studentIds"></param>
        /// <returns></returns>
        public async Task<Dictionary<Guid, string>> GetDocumentAccessStrings(Guid[] studentIds)
        {
            return await GetSASForContainer(studentIds, "documents");
        }

        /// <summary>
        /// Send new transaction log data to the server and receive any new application commands that are returned.
        /// </summary>
        /// <returns>JsonResult containing any new application commands that were returned.</returns>
        /// <param name="logItems">Transaction log items.</param>
        public JsonResult SendLocalCommands(EventLog[] logItems, Guid organizationId)
        {
            var request = new RestRequest(HttpMethod.Post);
            request.Resource = string.Format("organizations/{0}/SyncCommands", organizationId);
            request.IsJsonPost = true;
            request.Data = logItems;
            request.AddParameter("logItems", logItems);

            return Execute<JsonResult>(request);
        }

        /// <summary>
        /// Sends the local database file(s) to the server via HTTP POST.
        /// </summary>
        /// <param name="organizationId">Guid of the organization unique to the remote database.</param>
        public void SendDatabaseFile(Guid organizationId)
        {
            var uploader = new FileUploader();
            uploader.AddHeader("Authorization", this.authHeader);
            var authResource = String.Format("/organizations/{0}/SendDb", organizationId);

            // upload core db
            uploader.UploadFile(restClient.FetchUrl() + authResource, Paths.LocalDatabase);

            // upload log db
            uploader.UploadFile(restClient.FetchUrl() + authResource, Paths.EventLogDatabase);
            
        }

        /// <summary>
        /// Sends the local log file(s) to the server via HTTP POST.
        /// </summary>
        public void SendLogFiles(Guid organizationId)
        {
            var uploader = new FileUploader();
            uploader.AddHeader("Authorization", this.authHeader);
            var authResource = string.Format("/organizations/{0}/SendDb", organizationId);

            // upload the log files
            uploader.UploadFile(restClient.FetchUrl() + authResource, Log.LogFile);
            uploader.UploadFile(restClient.FetchUrl() + authResource, SyncLog.LogFile);
        }

        /// <summary>
        /// Downloads from the server the image file to be used in the header of printed cards.
        /// </summary>
        /// <returns><c>true</c>, if artwork was downloaded, <c>false</c> otherwise.</returns>
        /// <param name="organizationId">Guid of the organization whose logo should be downloaded.</param>
        /// <param name="fileName">Name of the file to download.</param>
        public bool DownloadArtwork(Guid organizationId, string fileName)
        {
            string imagePath = System.IO.Path.Combine(Paths.RootStorage, fileName);
            try
            {
                //If the filename exists, delete it so we don't get any collisions on filenames
                if (Platform.FileSystem.FileExists(imagePath))
                {
                    Platform.FileSystem.DeleteFile(imagePath);
                }
                using (HttpClient client = new HttpClient())
                {
                    string authResource = string.Format("/organizations/{0}/FetchCustomLogo/", organizationId);
                    client.DefaultRequestHeaders.Add("Authorization", this.authHeader);
                    using (var response = client.GetAsync(restClient.FetchUrl() + authResource).Result)
                    {
                        if (response.StatusCode == HttpStatusCode.NotFound)
                            return false;
                        response.EnsureSuccessStatusCode();
                        using (var stream = response.Content.ReadAsStreamAsync().Result)
                        {
                            Platform.FileSystem.WriteStreamToFile(stream, imagePath);
                        }
                    }
                }

            }
            catch (WebException ex)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(ex, $"Web exception {ex.GetType()} when downloading student artwork file {fileName} for organization {organizationId}:\n{ex.Message}");
                if (ex.Response != null && (ex.Response as HttpWebResponse).StatusCode == HttpStatusCode.NotFound)
                    return false;
            }
            catch (Exception ex)
            {
                AppSingleton.Instance.DisplayAdditionalExceptionUserAlert(ex, $"Unknown exception {ex.GetType()} when downloading student artwork file {fileName} for organization {organizationId}:\n{ex.Message}");
                throw;
            }

            return true;
        }

        public APIResult<TrialDataDTO> GetNewRemoteTrialData(Guid orgainizationId, Guid studentCaseId)
        {
            var request = new RestRequest();
            request.Resource = $"organizations/{orgainizationId}/students/{studentCaseId}/fetch";
            return ExecuteApiResult<TrialDataDTO>(request);
        }

        public APIResult<SyncDto> GetNewRemoteData(Guid organizationId, Guid siteId, DateTime sinceDate)
        {
            var request = new RestRequest();
            request.Resource = $"organizations/{organizationId}/sites/{siteId}/sync?dateLastUpdated={sinceDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)}";
            return ExecuteApiResult<SyncDto>(request);
        }

        public APIResult<SyncDto> GetNewRemoteDataForStudent(Guid organizationId, Guid studentCaseId, Guid userId, DateTime sinceDate)
        {
            var request = new RestRequest();
            request.Resource = $"organizations/{organizationId}/students/{studentCaseId}/sync?dateLastUpdated={sinceDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)}&userId={userId}";
            request.AddParameter("dateLastUpdated",sinceDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
            return ExecuteApiResult<SyncDto>(request);
        }

        /// Returns all completed form responses for a given form and student
        /// return APIResult<T>
        public APIResult<IEnumerable<FormResponses>> FetchFormResponsesForStudent(Guid formId, Guid studentCaseId)
        {
            var request = new RestRequest();
            request.Resource = $"formresponses/form/{formId}/student/{studentCaseId}";
            return ExecuteApiResult<IEnumerable<FormResponses>>(request);
        }

        /// Returns all responses for an indiviudal question
        /// return APIResult<T>
        public APIResult<IEnumerable<FormResponseAnswers>> FetchAnswersForFormResponse(Guid formResponseId)
        {
            var request = new RestRequest();
            request.Resource = $"formresponses/formresponse/{formResponseId}";
            return ExecuteApiResult<IEnumerable<FormResponseAnswers>>(request);
        }

        public APIResult<AccessibleStudentsDTO> GetAccessibleStudents(Guid organizationId, Guid registeredToUser, DateTime sinceDate)
        {
            var request = new RestRequest();
            request.Resource = $"accessibleStudents/{registeredToUser}/{organizationId}?dateLastUpdated={sinceDate.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)}";
            return ExecuteApiResult<AccessibleStudentsDTO>(request);
        }

        public bool? IsSelectiveSync(Guid organizationId)
        {
            var request = new RestRequest();
            request.Resource = $"organizations/{organizationId}/isUsingSelectiveSync";
            SetCommonHeaders(request);

            //Can't use the standard Execute<T> because this one has to handle 404s explicitly
            var response = restClient.Execute<bool>(request);
            if (response.StatusCode == HttpStatusCode.Accepted)
            {
                return response.Data;
            }
                
            return null;
        }
    }
}

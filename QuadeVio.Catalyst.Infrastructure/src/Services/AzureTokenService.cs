/*
 * Keeps blob-access tokens in the device's secure storage, one entry per key. For each student
 * case, a map of GUID to SAS string is kept under the case id followed by "video" for videos and
 * by "documents" for documents; for each container, an AzureAccessToken is kept under the
 * container name followed by "AzureAccessToken". Save methods serialize to indented JSON and
 * overwrite the entry, get methods deserialize it back, and remove methods delete it. Failures are
 * logged, not thrown: saves report them by returning true, gets by returning null.
 */
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;
using QuadeVio.Catalyst.Models;
using QuadeVio.Catalyst.Models.AzureAccess;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public class AzureTokenService : IAzureTokenService
    {
        /// <summary>
        /// Returns true on error and false otherwise. A null map writes nothing and still returns
        /// false, leaving any earlier map for the case in place. The key is the case id in default
        /// hyphenated GUID text followed by video.
        /// </summary>
        public async Task<bool> SaveVideoSAS(Guid studentCaseId, Dictionary<Guid, string> SAS)
        {
            bool isError = false;
            var key = studentCaseId.ToString() + "video";
            try
            {
                if (SAS != null)
                {
                    var tokenValues = JsonConvert.SerializeObject(SAS, Newtonsoft.Json.Formatting.Indented);

                    await SecureStorage.SetAsync(key, tokenValues);
                }
            }
            catch (Exception ex)
            {
                isError = true;
                Log.Error(ex, "Error saving token");
            }

            return isError;
        }

        /// <summary>
        /// Same as SaveVideoSAS under the documents key, so a case's video map and document map
        /// never overwrite each other.
        /// </summary>
        public async Task<bool> SaveDocumentSAS(Guid studentCaseId, Dictionary<Guid, string> SAS)
        {
            bool isError = false;
            var key = studentCaseId.ToString() + "documents";
            try
            {
                if (SAS != null)
                {
                    var tokenValues = JsonConvert.SerializeObject(SAS, Newtonsoft.Json.Formatting.Indented);

                    await SecureStorage.SetAsync(key, tokenValues);
                }
            }
            catch (Exception ex)
            {
                isError = true;
                Log.Error(ex, "Error saving token");
            }

            return isError;
        }

        /// <summary>
        /// Keyed by container name, so each container keeps one token and a new save replaces the
        /// old one; a null token writes nothing and reports no error.
        /// </summary>
        public async Task<bool> SaveAzureAccessToken(AzureAccessToken azureAccessToken, string container)
        {
            bool isError = false;
            var key = container + "AzureAccessToken";
            try
            {
                if (azureAccessToken != null)
                {
                    var tokenValues = JsonConvert.SerializeObject(azureAccessToken, Newtonsoft.Json.Formatting.Indented);

                    await SecureStorage.SetAsync(key, tokenValues);
                }
            }
            catch (Exception ex)
            {
                isError = true;
                Log.Error(ex, $"Error saving azureAccessToken for " + container);
            }

            return isError;
        }

        /// <summary>
        /// Reads the entry first and removes it only when it holds text, so removing a case with no
        /// stored map does nothing; errors are only logged.
        /// </summary>
        public async Task RemoveVideoSAS(Guid studentCaseId)
        {
            var id = studentCaseId.ToString() + "video";
            try
            {
                var gotAccessToken =  await SecureStorage.GetAsync(id);
                if (!string.IsNullOrEmpty(gotAccessToken))
                {
                    SecureStorage.Remove(id);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing SAS for removed student");
            }
        }

        /// <summary>
        /// Same as RemoveVideoSAS for the documents key.
        /// </summary>
        public async Task RemoveDocumentSAS(Guid studentCaseId)
        {
            var id = studentCaseId.ToString() + "documents";
            try
            {
                var key = await SecureStorage.GetAsync(id);
                if (!string.IsNullOrEmpty(key))
                {
                    SecureStorage.Remove(id);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing SAS for removed student");
            }
        }

        /// <summary>
        /// Returns null when nothing is stored for the container, when the stored text is empty, or
        /// when reading or deserializing fails, so a null result does not tell these cases apart.
        /// </summary>
        public async Task<AzureAccessToken> GetAzureAccessToken(string container)
        {
            var key = container + "AzureAccessToken";
            try
            {
                var tokenValues = await SecureStorage.GetAsync(key);

                if (!string.IsNullOrEmpty(tokenValues))
                {
                    return JsonConvert.DeserializeObject<AzureAccessToken>(tokenValues);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting token");
            }

            return null;
        }

        /// <summary>
        /// Returns the map saved by SaveDocumentSAS, with its JSON property names parsed back into
        /// GUID keys; null means no map or a failure.
        /// </summary>
        public async Task<Dictionary<Guid, string>> GetDocumentSAS(Guid studentCaseId)
        {
            var key = studentCaseId.ToString() + "documents";
            try
            {
                var derializedSAS = await SecureStorage.GetAsync(key);

                if (!string.IsNullOrEmpty(derializedSAS))
                {
                    return JsonConvert.DeserializeObject<Dictionary<Guid, string>>(derializedSAS);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting token");
            }

            return null;
        }

        /// <summary>
        /// Video counterpart of GetDocumentSAS, read from the video key.
        /// </summary>
        public async Task<Dictionary<Guid, string>> GetVideoSAS(Guid studentCaseId)
        {
            var key = studentCaseId.ToString() + "video";
            try
            {
                var derializedSAS = await SecureStorage.GetAsync(key);

                if (!string.IsNullOrEmpty(derializedSAS))
                {
                    return JsonConvert.DeserializeObject<Dictionary<Guid, string>>(derializedSAS);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting token");
            }

            return null;
        }
    }
}

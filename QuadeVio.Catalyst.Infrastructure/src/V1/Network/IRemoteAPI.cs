/*
 * Declares the calls the app makes to the remote server: setting credentials, checking the
 * connection, registering a device, downloading or sending the database and log files, and pulling
 * data changed since a given date for a site or student case. Every call is synchronous except
 * GetDocumentAccessStrings, which returns a Task.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;
using QuadeVio.Catalyst.Enums;

namespace QuadeVio.Catalyst.Infrastructure.V1.Network
{
    public interface IRemoteAPI
    {
        
        /// <summary>
        /// The device-login handler passes the registration's organization id as username and the
        /// device's unique identifier as password, setting them right before each
        /// RegisterDeviceDetails call.
        /// </summary>
        void SetCredentials(string username, string password);

        ConnectionState GetConnectionState();

        APIResult<JsonResult> GetOrganization();

        JsonResult RegisterNewDevice(Guid organizationId, Guid? siteId, string uniqueIdentifier);

        JsonResult RegisterDeviceDetails(Guid organizationId);

        void DownloadDatabase(Guid organizationId, Guid? siteId=null, Guid[] studentCases=null);

        APIResult<SyncDto> GetNewRemoteData(Guid organizationId, Guid siteId, DateTime sinceDate);

        APIResult<SyncDto> GetNewRemoteDataForStudent(Guid organizationId, Guid studentCaseId, Guid userId, DateTime sinceDate);

        JsonResult SendLocalCommands(EventLog[] logItems, Guid organizationId);

        void SendDatabaseFile(Guid organizationId);

        void SendLogFiles(Guid organizationId);

        Task<Dictionary<Guid, string>> GetDocumentAccessStrings(Guid[] studentId);

        bool DownloadArtwork(Guid origanizationId, string fileName);

        /// <summary>
        /// The nullable bool gives callers a third result besides true and false.
        /// </summary>
        bool? IsSelectiveSync(Guid organizationId);

        APIResult<TrialDataDTO> GetNewRemoteTrialData(Guid orgainizationId, Guid studentCaseId);

        APIResult<AccessibleStudentsDTO> GetAccessibleStudents(Guid organizationId, Guid registeredToUser, DateTime sinceDate);
    }
}

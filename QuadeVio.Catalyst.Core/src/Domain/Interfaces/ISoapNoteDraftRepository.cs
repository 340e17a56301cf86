/*
 * Declares lookups of SOAP note drafts by therapist and student case.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISoapNoteDraftRepository
    {
        /// <summary>
        /// A lookup is identified by three ids together: therapist, response and student case.
        /// </summary>
        SoapNoteDraftLookup GetSoapNoteDraftLookup(Guid therapistId, Guid soapNoteResponseId, Guid studentCaseId);
        /// <summary>
        /// The draft itself comes back as a TemporaryStorage, read by draft id.
        /// </summary>
        TemporaryStorage GetSoapNoteDraft(Guid draftId);
        IList<SoapNoteDraftLookup> GetSoapNoteDrafts(Guid therapistId, Guid studentCaseId);
        void DeleteSoapNoteLookup(Guid therapistId, Guid soapNoteResponseId, Guid studentCaseId);
    }
}

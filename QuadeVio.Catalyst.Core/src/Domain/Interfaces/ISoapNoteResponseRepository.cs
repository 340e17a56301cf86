/*
 * Declares reading, creating and deleting SOAP note responses.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface ISoapNoteResponseRepository
    {
        IList<SoapNoteResponse> GetSoapNoteResponses(Guid formId);
        SoapNoteResponse Get(Guid id);
        void Delete(SoapNoteResponse soapNote);
        void Create(SoapNoteResponse soapNote);
        /// <summary>
        /// This overload narrows responses to one template and one student case.
        /// </summary>
        IList<SoapNoteResponse> GetSoapNoteResponses(Guid soapNoteTemplateId, Guid studentCaseId);
    }
}

/*
 * Serves soap note draft lookups and draft contents by passing each call straight to
 * AppSingleton.Repository with its arguments unchanged. Nothing here catches exceptions or checks
 * arguments, so failures and null results come back to the caller exactly as that repository
 * produces them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    [ExcludeFromCodeCoverage]
    public class SoapNoteDraftRepository : ISoapNoteDraftRepository
	{
        public void DeleteSoapNoteLookup(Guid therapistId, Guid soapNoteResponseId, Guid studentCaseId)
        {
            AppSingleton.Repository.DeleteSoapNoteLookup(therapistId, soapNoteResponseId, studentCaseId);
        }

        public Domain.TemporaryStorage GetSoapNoteDraft(Guid draftId)
        {
            // Draft contents come back as Domain.TemporaryStorage through GetDraftForm, keyed by
            // draftId alone, unlike the lookup methods, which take therapist and student case ids.
            return AppSingleton.Repository.GetDraftForm(draftId);
        }

        public Domain.SoapNoteDraftLookup GetSoapNoteDraftLookup(Guid therapistId, Guid soapNoteResponseId, Guid studentCaseId)
        {
            return AppSingleton.Repository.GetSoapNoteDraftLookup(therapistId, soapNoteResponseId, studentCaseId);
        }

        public IList<Domain.SoapNoteDraftLookup> GetSoapNoteDrafts(Guid therapistId, Guid studentCaseId)
        {
            return AppSingleton.Repository.GetSoapNoteDraftLookups(therapistId, studentCaseId);
        }



    }
}

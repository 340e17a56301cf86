/*
 * Writes or rewrites a SOAP note response and replaces its answers. A new SoapNoteResponse is
 * built from the command. It keeps the first recorded response time when a note with that id
 * already exists, and falls back to its own id when no FormResponseId was given. After it is
 * saved, all answers stored under its FormResponseId are deleted, and one new answer row is
 * inserted per supplied answer.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.FormBuilder;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordSoapNoteResponseHandler : BaseCommandHandler<RecordSoapNoteResponse>
    {
        public RecordSoapNoteResponseHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordSoapNoteResponse cmd)
        {
            var originalNote = Session.Get<SoapNoteResponse>(cmd.SoapNoteResponseId);
            var student = Session.Get<Student>(cmd.StudentCaseId);

            var soapNote = new SoapNoteResponse
            {
                SoapNoteResponseId = cmd.SoapNoteResponseId,
                FormId = cmd.FormId,
                PortalUserId = cmd.PortalUserId,
                StudentCaseId = cmd.StudentCaseId,
                DateLastUpdated = cmd.ResponseTimeStampUtc,
                ResponseTimeStampUtc = cmd.ResponseTimeStampUtc,
                SoapNoteTemplateId = cmd.SoapNoteTemplateId,
                OrganizationId = cmd.OrganizationId,
                FormResponseId = cmd.FormResponseId,
                TherapistName = cmd.TherapistName,
                WasEnteredOnPortal = cmd.WasEnteredOnPortal

            };

            // Example: an edit sent later keeps the existing note's ResponseTimeStampUtc, while
            // DateLastUpdated takes the new command time.
            if (originalNote != null)
            {
                soapNote.ResponseTimeStampUtc = originalNote.ResponseTimeStampUtc;
            }

            if (soapNote.FormResponseId.Equals(Guid.Empty))
            {
                soapNote.FormResponseId = soapNote.SoapNoteResponseId;
            }

            Session.Save(soapNote);

            // Deleting before inserting makes the answers a full replacement, so resending a note
            // does not duplicate answer rows.
            BatchQuery("DELETE FROM FormResponseAnswers WHERE FormResponseId = ?", soapNote.FormResponseId);

            foreach (var a in cmd.FormResponseAnswers)
            {
                var answers = new FormResponseAnswers
                {
                    FormResponseAnswerId = Guid.NewGuid(),
                    FormEntryId = a.FormEntryId,
                    Answer = a.Answer,
                    FormResponseId = soapNote.FormResponseId
                };

                Session.Save(answers);
            }
            

        }
        /// <summary>
        /// Forwards a statement and its positional parameters straight to ExecuteNonQuery.
        /// </summary>
        void BatchQuery(string s, params object[] items)
        {
            Session.ExecuteNonQuery(s, items);
        }
    }
}

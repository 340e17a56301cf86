/*
 * Saves a single FormResponseAnswers row built field by field from the command; the answer id
 * comes from the caller rather than being generated.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    /// <summary>
    /// Marked obsolete; RecordFormResponseHandler and RecordSoapNoteResponseHandler create answer
    /// rows together with their response instead.
    /// </summary>
    [Obsolete("InserFormResponseAnswersHandler is obsolete.")]
    public class InsertFormResponseAnswersHandler : BaseCommandHandler<InsertFormResponseAnswers>
    {
        public InsertFormResponseAnswersHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(InsertFormResponseAnswers command)
        {
            var answers = new FormResponseAnswers
            {
                FormResponseAnswerId = command.FormResponseAnswerId,
                FormResponseId = command.FormResponseId,
                FormEntryId = command.FormEntryId,
                Answer = command.Answer
            };

            Session.Save(answers);
        }
    }
}

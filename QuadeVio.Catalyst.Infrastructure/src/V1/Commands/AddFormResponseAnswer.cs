/*
 * Immutable command data for one answer in a form response. The constructor stores the answer's
 * own id, the response and form entry it belongs to, and the answer text, and the private setters
 * keep them fixed afterwards.
 */
using System;
namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class AddFormResponseAnswer
    {
        public Guid FormResponseAnswerId { get; private set; }
        public Guid FormResponseId { get; private set; }
        public Guid FormEntryId { get; private set; }
        public string Answer { get; private set; }

        public AddFormResponseAnswer(Guid formResponseAnswerId, Guid formResponseId, Guid formEntryId, string answer)
        {
            FormResponseAnswerId = formResponseAnswerId;
            FormResponseId = formResponseId;
            FormEntryId = formEntryId;
            Answer = answer;
        }
    }
}

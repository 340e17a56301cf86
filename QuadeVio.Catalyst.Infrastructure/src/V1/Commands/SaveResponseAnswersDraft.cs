/*
 * Keeps a draft id and a list of draft answers, flagged not to be sent.
 */
using System;
using System.Collections.Generic;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveResponseAnswersDraft : BaseCommand, ICommand
    {
        public List<ResponseAnswersDraft> FormResponseAnswers { get; private set; }
        public Guid DraftId { get; private set; }

        public SaveResponseAnswersDraft(Guid draftId, List<ResponseAnswersDraft> answers)
        {
            SendToServer = false;
            // Stores the caller's list object itself, since List<T> is a reference type, so later
            // changes by the caller show through here and a null list is accepted.
            FormResponseAnswers = answers;
            DraftId = draftId;
        }

        public void Validate()
        {
        }
    }
}

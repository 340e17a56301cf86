/*
 * Obsolete answer record with settable properties; only its own answer id is filled, with a new
 * Guid, and Validate accepts any state.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    [Obsolete("InserFormResponseAnswers is obsolete.")]
    public class InsertFormResponseAnswers : BaseCommand, ICommand
    {
        public Guid FormResponseAnswerId { get; set; }
        public Guid FormResponseId { get; set; }
        public Guid FormEntryId { get; set; }      
        public string Answer { get; set; }


        public InsertFormResponseAnswers()
        {
            FormResponseAnswerId = Guid.NewGuid();
        }


        public void Validate()
        {
        }
    }
}

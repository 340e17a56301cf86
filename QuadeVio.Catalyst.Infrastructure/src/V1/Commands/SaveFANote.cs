/*
 * Pairs a session id with note text; it keeps the default send flag, and Validate accepts empty
 * ids and null notes.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class SaveFANote : BaseCommand, ICommand
    {
        public Guid SessionId { get; private set; }
        public string Note { get; private set; }
        
        public SaveFANote(Guid sessionId, string note)
        {
            SessionId = sessionId;
            Note = note;
        }

        public void Validate()
        {
            
        }
    }
}

/*
 * Saves an anecdotal target's draft text in TemporaryStorage under the target id, stamped with the
 * current UTC time and a one-day lifetime.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class SaveAnecdotalTargetDraftHandler : BaseCommandHandler<SaveAnecdotalTargetDraft>
    {
        public SaveAnecdotalTargetDraftHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(SaveAnecdotalTargetDraft cmd)
        {
            // GetTemporaryStorage only returns a row younger than TimeToLive seconds.
            var storage = new TemporaryStorage { Key = cmd.TargetId, TimeStamp = DateTime.UtcNow, TimeToLive = (int)TimeSpan.FromDays(1).TotalSeconds };
            // StoreData is called before Save so the payload is set on the entity that gets saved;
            // one day is 86400 seconds of TimeToLive.
            storage.StoreData(cmd.Text);
            Session.Save(storage);
        }
    }
}

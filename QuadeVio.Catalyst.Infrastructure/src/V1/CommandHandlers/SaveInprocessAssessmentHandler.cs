/*
 * Keeps an in-progress preference assessment in TemporaryStorage under its PreferenceId, stamped
 * with the current UTC time and a one-day lifetime.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using System;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class SaveInprocessAssessmentHandler : BaseCommandHandler<SaveInprocessAssessment>
    {
        public SaveInprocessAssessmentHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(SaveInprocessAssessment cmd)
        {
            // GetTemporaryStorage only returns a row younger than TimeToLive seconds.
            var storage = new TemporaryStorage { Key = cmd.Assessment.PreferenceId, TimeStamp = DateTime.UtcNow, TimeToLive = (int)TimeSpan.FromDays(1).TotalSeconds };
            // The whole assessment object is passed to StoreData, not just text; cmd.Assessment
            // must not be null because its PreferenceId is read first.
            storage.StoreData(cmd.Assessment);
            Session.Save(storage);
        }
    }
}

/*
 * Loads the existing target anecdote data by TargetDataId, replaces only its Text, leaves every
 * other field as stored, and saves the same object back.
 */
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;


namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class UpdateAnecdoteHandler : BaseCommandHandler<UpdateAnecdote>
    {
        public UpdateAnecdoteHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(UpdateAnecdote cmd)
        {
            var data = Session.Load<TargetAnecdoteData>(cmd.TargetDataId);
            data.Text = cmd.Text;
            Session.Save(data);
        }
    }
}

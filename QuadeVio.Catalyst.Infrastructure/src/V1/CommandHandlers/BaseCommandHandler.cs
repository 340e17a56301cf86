using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Infrastructure.V1.Commands;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    /// <summary>
    /// Base of every command handler: CommandBus creates the handler with its session and calls
    /// the non-generic Execute, which hands the command on to ExecuteCore.
    /// </summary>
    public abstract class BaseCommandHandler<TCommand> : ICommandHandler<TCommand> where TCommand : ICommand
    {
        protected BaseCommandHandler(ISession session)
        {
            Session = session;
        }

        protected ISession Session { get; }

        public void Execute(TCommand command)
        {
            ExecuteCore(command);
        }

        public void Execute(ICommand command)
        {
            Execute((TCommand)command);
        }

        protected abstract void ExecuteCore(TCommand command);
    }
}

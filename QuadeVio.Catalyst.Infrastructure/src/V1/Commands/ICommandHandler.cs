/*
 * Defines an untyped handler contract and a generic one constrained to ICommand. A generic
 * implementer must provide both the typed Execute and the inherited untyped one.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public interface ICommandHandler
    {
        void Execute(ICommand command);
    }

    public interface ICommandHandler<TCommand> : ICommandHandler where TCommand : ICommand
    {
        void Execute(TCommand command);
    }
}

/*
 * Contract for a command that can validate itself and report whether it should go to the server.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public interface ICommand
    {
	    void Validate();
	    bool ShouldSendToServer { get; }
    }
}

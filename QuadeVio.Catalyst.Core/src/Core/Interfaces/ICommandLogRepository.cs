/*
 * Declares storage of CommandLog records: adding, removing, and checking whether the log is empty
 * and how many entries it holds.
 */
using QuadeVio.Catalyst.Core.Domain;


namespace QuadeVio.Catalyst.Core.Interfaces
{
    public interface ICommandLogRepository
    {

        bool CreateCommandLog(CommandLog commandLog);

        bool RemoveCommandLog(CommandLog commandLog);

        bool IsCommandLogEmpty();

        int CommandLogCount();
    }
}

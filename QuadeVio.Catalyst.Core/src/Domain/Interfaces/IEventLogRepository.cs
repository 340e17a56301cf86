/*
 * Declares saving event log entries, reading all of them back and counting them.
 */
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IEventLogRepository
    {
        void Save(EventLogR @event);

        List<EventLogR> GetAll();

        int LogCount();
    }
}

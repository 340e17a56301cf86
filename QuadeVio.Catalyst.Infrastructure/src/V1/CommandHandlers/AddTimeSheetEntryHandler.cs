using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class AddTimeSheetEntryHandler : BaseCommandHandler<AddTimeSheetEntry>
    {
        public AddTimeSheetEntryHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(AddTimeSheetEntry cmd)
        {
            // A timesheet entry is kept only on the server: the device has no table for it, so the
            // command has nothing to change here and is only queued for upload.
        }
    }
}

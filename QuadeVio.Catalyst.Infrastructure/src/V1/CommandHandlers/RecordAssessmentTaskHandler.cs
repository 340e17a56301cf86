/*
 * Stores one preference-assessment observation as a new PreferenceItemData row, copying ids, item
 * name, session index, measurement, value, duration and timestamp from the command.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordAssessmentTaskHandler : BaseCommandHandler<RecordAssessmentTask>
    {
        public RecordAssessmentTaskHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordAssessmentTask cmd)
        {
            // Measurement is stored as its integer value, and IsComplete starts false;
            // CompleteAssessmentTasksHandler later sets it for the whole preference and session.
            Session.Save(new PreferenceItemData
            {
                PreferenceItemDataId = cmd.PreferenceItemDataId,
                PreferenceItemId = cmd.PreferenceItemId,
                PreferenceId = cmd.PreferenceId,
                SessionId = cmd.SessionId,
                ItemName = cmd.PreferenceItemName,
                SessionIndex = cmd.SessionIndex,
                Measurement = (int)cmd.Measurement,
                Value = cmd.Value,
                Duration = cmd.Duration,
                IsComplete = false,
                TimeStamp = cmd.TimeStampUtc
            });
        }
    }
}

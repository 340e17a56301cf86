/*
 * Marks every stored preference-item data row for one preference and session as complete with a
 * single parameterized SQL update.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class CompleteAssessmentTasksHandler : BaseCommandHandler<CompleteAssessmentTasks>
    {
        public CompleteAssessmentTasksHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(CompleteAssessmentTasks cmd)
        {
            // Matching on both PreferenceId and SessionId limits the update to one session; if no
            // rows match, nothing changes.
            Session.ExecuteNonQuery("UPDATE PreferenceItemData SET IsComplete = 1 WHERE PreferenceId = ? AND SessionId = ?", cmd.PreferenceId, cmd.SessionId);
        }
    }
}

/*
 * Pairs a preference id with a session id and keeps the default send-to-server flag; Validate
 * checks nothing, so empty Guids pass.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.V1.Commands
{
    public class CompleteAssessmentTasks : BaseCommand, ICommand
    {
        public Guid PreferenceId { get; private set; }
        public Guid SessionId { get; private set; }

        public CompleteAssessmentTasks(Guid preferenceId, Guid sessionId)
        {
            PreferenceId = preferenceId;
            SessionId = sessionId;
        }

        public void Validate()
        {
        }
    }
}

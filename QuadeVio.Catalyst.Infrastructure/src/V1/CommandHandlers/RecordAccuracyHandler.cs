/*
 * Records an accuracy trial: it loads the target and the student, lets Target.RecordAccuracy build
 * the data record from the command's fields, and saves that record.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class RecordAccuracyHandler : BaseCommandHandler<RecordAccuracy>
    {
        public RecordAccuracyHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(RecordAccuracy cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            // The Student is loaded by the command's StudentCaseId and handed to RecordAccuracy.
            var student = Session.Load<Student>(cmd.StudentCaseId);
            var data = target.RecordAccuracy(cmd.IndependentResponse, cmd.SessionKind, cmd.Abbreviation, cmd.PromptCodeId, cmd.TherapistId, cmd.DataId, cmd.LocationId, cmd.TimeStampUtc, cmd.TimeStampOffset, student);
            // Only the returned data record is passed to Save here.
            Session.Save(data);
        }
    }
}

/*
 * Undoes a recorded target data entry: the Target's own UndoData runs first, then the record with
 * the command's DataId is deleted from each raw-data table it might be in.
 */
using QuadeVio.Catalyst.Infrastructure.V1.Commands;
using QuadeVio.Catalyst.Domain.Interfaces;
using QuadeVio.Catalyst.Domain;
using QuadeVio.Catalyst.Domain.RawData;

namespace QuadeVio.Catalyst.Infrastructure.V1.CommandHandlers
{
    public class UndoTargetDataHandler : BaseCommandHandler<UndoTargetData>
    {
        public UndoTargetDataHandler(ISession session) : base(session)
        {
        }

        protected override void ExecuteCore(UndoTargetData cmd)
        {
            var target = Session.Load<Target>(cmd.TargetId);
            target.UndoData();

            // The record is in one of the tables the undo list (Repository.GetLast20TargetData) reads.
            foreach (var table in new[] { nameof(TargetData), nameof(ToiletData), nameof(TargetAnecdoteData), nameof(TargetFluencyData),
                nameof(TargetEchoicData), nameof(TargetDurationData), nameof(TargetQuantityData) })
            {
                // Table names come from nameof over a fixed list, so only those names reach the
                // SQL string, and the id is bound as a parameter; a table without that id loses
                // nothing.
                Session.ExecuteNonQuery($"DELETE FROM {table} WHERE TargetDataId = ?", cmd.DataId);
            }
            // These two tables key their rows by other column names, so they get their own
            // statements.
            Session.ExecuteNonQuery("DELETE FROM TargetConditionalDiscriminationData WHERE DataId = ?", cmd.DataId);
            Session.ExecuteNonQuery("DELETE FROM TargetIntervalData WHERE IntervalDataId = ?", cmd.DataId);
        }
    }
}

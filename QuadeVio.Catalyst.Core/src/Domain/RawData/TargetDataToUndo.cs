namespace QuadeVio.Catalyst.Domain.RawData
{
    using System;

    /// <summary>
    /// A row of the undo list: one recorded data point of a target, whatever its kind.
    /// </summary>
    public class TargetDataToUndo : Entity<TargetDataToUndo>
    {
        public Guid TargetId { get; set; }

        public Guid TargetDataId { get; set; }

        public DateTime DateTimeOfSession { get; set; }

        public string ProgramName { get; set; }

        public string Name { get; set; }

        public Guid StudentCaseId { get; set; }

        public string PromptCodeName { get; set; }

        public string Abbreviation { get; set; }

        public string PromptCodeAbbrev { get; set; }
    }
}

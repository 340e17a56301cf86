/*
 * Stores a step that belongs to a target, ordered by an optional DisplayOrder.
 */
using SQLite;
using System;

namespace QuadeVio.Catalyst.Domain
{
    public class Step : Entity<Step>
    {
        [PrimaryKey]
        public Guid StepId { get; set; }

        [Indexed]
        public Guid TargetId { get; set; }
        public int? DisplayOrder { get; set; }
        public string Name { get; set; }
        public string SD { get; set; }
        public bool Enabled { get; set; }

        [Indexed]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Ignored members are left out of the SQLite table, so CellState, Abbreviation and
        /// PromptCodeId live only in memory and are absent after a reload.
        /// </summary>
        [Ignore]
        public bool? CellState { get; set; }

        [Ignore]
        public string Abbreviation { get; set; }


        [Ignore]
        public Guid? PromptCodeId { get; set; }
    }
}
